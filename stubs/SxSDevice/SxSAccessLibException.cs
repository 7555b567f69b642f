// Stand-in: the exception type of the SxS device layer, which is not in the tree.
using System;

namespace Sony.MemoryCardManagementUtility.SxS.SxSAccess.Internal
{
    public class SxSAccessLibException : Exception
    {
        public SxSAccessLibException(string message) : base(message) { }
    }
}
