/*
 * Event data that carries a MediaInfo on top of what BaseMediaEventArgs provides.
 */
using Sony.MemoryCardManagementUtility.SxS.DataManagement;

namespace Sony.MemoryCardManagementUtility.SxS.Main
{
    public class SxSMediaEventArgs:BaseMediaEventArgs
    {
        public MediaInfo mediaInfomation
        {
            get;
            set;
        }
    }
}
