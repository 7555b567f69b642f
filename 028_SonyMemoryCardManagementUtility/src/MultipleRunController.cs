using System;

namespace Sony.MemoryCardManagementUtility
{
    /// <summary>
    /// Published over IPC by the running instance; a second start calls CallClient and exits.
    /// </summary>
    public class MultipleRunController : MarshalByRefObject
    {
        public event Action CalledClient;

        public void CallClient()
        {
            if (CalledClient != null)
            {
                CalledClient();
            }
        }

        /// <summary>
        /// No lease: the object lives as long as the instance that published it.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
