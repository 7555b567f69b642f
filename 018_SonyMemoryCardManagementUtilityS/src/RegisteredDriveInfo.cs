/*
 * Links a drive name to the stored media record for the card in that drive, found through the
 * card's serial number. The constructor asks DriveList for the serial, then initialize reads the
 * MediaInfo record through DataManagementLib. Any failure there leaves IsAvailable false instead
 * of throwing. DeviceName and ArchivePath then use that record, and getMediaInfoIndex repeats the
 * serial search on every access.
 */
using System;
using System.Collections.Generic;
using Sony.MemoryCardManagementUtility.SxS.DataManagement;
using Sony.MemoryCardManagementUtility.SxS.Main;

namespace Sony.MemoryCardManagementUtility.SxS.BackUp
{
    /// <summary>
    /// IsAvailable == true の DriveInfo は必ず値を保持しており、null チェックは不要だが、<br/>
    /// 通常は IsAvailable == false として null を意識することが無いほうが良いのでそうした。<br/>
    /// </summary>
    class RegisteredDriveInfo
    {
        public bool IsAvailable { get; private set; }

        private string driveName;

        private string serialNumber;
        public string SerialNumber
        {
            get { return serialNumber; }
        }

        private MediaInfo mediainfo;
        public string DeviceName
        {
            get { return IsAvailable ? mediainfo.Data.Name : ""; }
        }

        /// <summary>
        /// Searches for the record index of the stored serial. A failed search, or a returned index
        /// of 65535, throws a plain Exception.
        /// </summary>
        private ushort getMediaInfoIndex()
        {
            ushort mediaInfoIndex = 0;
            if (!DataManagementLib.SearchEx(serialNumber, ref mediaInfoIndex) || mediaInfoIndex == 65535)
            {
                throw new Exception();
            }
            return mediaInfoIndex;
        }

        /// <summary>
        /// list count is guaranteed to be 3
        /// </summary>
        public List<string> ArchivePath
        {
            set 
            {
                // An unavailable drive ignores the write. Shorter lists are padded with empty
                // strings in the caller's own list, so two paths become three entries. More than
                // three entries, or any path over 255 characters, throws before anything is
                // written, as does a failed write.
                if (!IsAvailable) return;
                while (value.Count < 3) value.Add("");
                if (value.Count > 3) throw new Exception();
                foreach (string v in value) if (v.Length > 255) throw new Exception();
                if (!DataManagementLib.WriteArchivePath(getMediaInfoIndex(), value)) throw new Exception();
            }
            get 
            {
                List<string> ArcPath = new List<string>();
                // When the drive is unavailable the read is skipped and three empty strings come
                // back. A failed read on an available drive throws.
                if (IsAvailable && !DataManagementLib.ReadArchivePath(getMediaInfoIndex(), ref ArcPath)) throw new Exception();
                while (ArcPath.Count < 3) ArcPath.Add("");
                return ArcPath; 
            }
        }

        public RegisteredDriveInfo(string driveName, DriveList drivelist)
        {
            this.IsAvailable = true;
            this.driveName = driveName;
            // An empty drive name, or a serial that DriveList cannot supply, leaves the object
            // unavailable without calling DataManagementLib.
            if (driveName == "")
            {
                this.IsAvailable = false;
                return;
            }
            string serial = drivelist.GetSerialNumber(driveName);
            if (serial == null)
            {
                this.IsAvailable = false;
                return;
            }
            this.serialNumber = serial;

            this.initialize();
        }

        private void initialize()
        {
            // Exceptions from the search or the read are swallowed. Every failure ends with
            // IsAvailable false and mediainfo null, which stops DeviceName from dereferencing the
            // record.
            bool initialized = false;
            var md = new MediaInfo();
            try
            {
                if (getMediaInfoIndex() != 65535 && DataManagementLib.Read(getMediaInfoIndex(), ref md))
                {
                    initialized = true;
                }
            }
            catch (Exception)
            {
                // DO NOTHING OR swallow everything, we don't need to log here anyway. 
            }
            if (initialized)
            {
                this.IsAvailable = true;
                this.mediainfo = md;
                return;
            }
            this.IsAvailable = false;
            this.mediainfo = null;
        }
    }
}
