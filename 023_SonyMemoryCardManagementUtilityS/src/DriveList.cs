using System.Collections.Generic;
using System.Linq;

namespace Sony.MemoryCardManagementUtility.SxS.Main
{
    /// <summary>
    /// Maps each listed drive to its media (name, extended serial number). Keys are kept sorted.
    /// </summary>
    public class DriveList
    {
        private SortedDictionary<string, KeyValuePair<string, string>> _driveList = new SortedDictionary<string, KeyValuePair<string, string>>();

        /// <summary>
        /// A drive already listed keeps its entry; the duplicate is only logged.
        /// </summary>
        public void Add(string driveName, KeyValuePair<string, string> mediaId)
        {
            lock (_driveList)
            {
                if (_driveList.ContainsKey(driveName))
                {
                    SxSDebugLog.WriteLine("[DriveList:Add]Fail to Insert Drivers Name" + driveName);
                    return;
                }
                _driveList.Add(driveName, mediaId);
            }
        }

        public bool Contains(string DriveName)
        {
            if (DriveName == null)
            {
                return false;
            }
            lock (_driveList)
            {
                return _driveList.ContainsKey(DriveName);
            }
        }

        public void Remove(string DriveName)
        {
            if (DriveName == null)
            {
                return;
            }
            lock (_driveList)
            {
                _driveList.Remove(DriveName);
            }
        }

        public void Clear()
        {
            lock (_driveList)
            {
                _driveList.Clear();
            }
        }

        public List<string> GetDriveNameList()
        {
            lock (_driveList)
            {
                return _driveList.Keys.ToList();
            }
        }

        public List<string> GetList()
        {
            return GetDriveNameList();
        }

        /// <summary>
        /// First drive in sort order holding this (name, serial) pair, or null.
        /// </summary>
        public string GetDriveName(KeyValuePair<string, string> MediaDataValue)
        {
            lock (_driveList)
            {
                foreach (var Drive in _driveList)
                {
                    if (Drive.Value.Equals(MediaDataValue))
                    {
                        return Drive.Key;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Extended serial number of the media in the drive, or null when the drive is not listed.
        /// </summary>
        public string GetSerialNumber(string drive)
        {
            lock (_driveList)
            {
                KeyValuePair<string, string> media;
                return (drive != null && _driveList.TryGetValue(drive, out media)) ? media.Value : null;
            }
        }
    }
}
