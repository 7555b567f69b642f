/*
 * Carries a card's disk information record along with a queued media event.
 */
namespace Sony.MemoryCardManagementUtility.PSZ.Main
{
    public class PSZMediaEventArgs : BaseMediaEventArgs
    {
        public DataManagement.DiskInformation mediaInfomation { set; get; }

        public PSZMediaEventArgs()
            : base()
        {

        }
    }
}
