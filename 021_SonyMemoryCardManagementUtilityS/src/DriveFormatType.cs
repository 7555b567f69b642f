/*
 * Classifies a drive by the name of its file system, using a list of three names that it fetches
 * once through SatelliteMessage.GetMessage and caches in a static field. Both lookups walk that
 * list in order and test whether DriveInfo.DriveFormat ends with an entry. Any exception gives the
 * negative answer: "-" from GetString and false from IsSupported.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Sony.MemoryCardManagementUtility.SxS.Main;
using static Sony.MemoryCardManagementUtility.SxS.Main.Main;

#endregion

namespace Sony.MemoryCardManagementUtility.SxS.Information
{
    internal class DriveFormatType
    {
        /// <summary>
        /// Null until FormatTypeList is first read. Assigning null through the setter makes the
        /// next read build the list again.
        /// </summary>
        private static List<string> _formatTypeList = null;

        private static System.Collections.Generic.List<string> FormatTypeList
        {
            get
            {
                if (_formatTypeList == null)
                {
                    _formatTypeList
                        = new System.Collections.Generic.List<string>() {
                        SatelliteMessage.GetMessage("NormalMsg_01_0002_0008")
                        , SatelliteMessage.GetMessage("NormalMsg_01_0002_0009")
                        , SatelliteMessage.GetMessage("NormalMsg_01_0002_0017") };

                    if (_formatTypeList == null || _formatTypeList.Count == 0)
                    {
                        return new List<string>(0);
                    }
                }

                return _formatTypeList;
            }

            set
            {
                _formatTypeList = value;
            }
        }

        public static string GetString(System.IO.DriveInfo dInfo)
        {
            try
            {
                foreach (string item in FormatTypeList)
                {
                    // Only the suffix is compared, and the comparison is case-sensitive; the first
                    // entry that matches wins. So if an entry were "FAT", a drive reporting
                    // "exFAT" would also match and return "FAT".
                    if (dInfo.DriveFormat.EndsWith(item))
                    {
                        return item;
                    }
                }

                return "-";
            }
            catch (Exception)
            {
                // DriveFormat throws for a drive that is not ready, and a null dInfo throws too;
                // both cases end here as "-".
                return "-";
            }
        }

        public static bool IsSupported(System.IO.DriveInfo dInfo)
        {
            try
            {
                // Uses the same list and the same suffix test as GetString, so this returns true
                // exactly when GetString finds a match.
                foreach (string item in FormatTypeList)
                {
                    if (dInfo.DriveFormat.EndsWith(item))
                    {
                        return true;
                    }
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
