/*
 * Keeps a key-sorted map from drive names to the serials, side and series of the card found in
 * each drive, so the UI can look up which card sits in which drive and where to show it. Add runs
 * PreCheck under the lock. When the same card (matching serial_1, serial_2 and side) appears both
 * as a \\.\PhysicalDrive path and as a mount point, the mount-point entry is kept and the physical
 * one is dropped or refused. Lookups by drive name return Other, null or an empty value when the
 * name is absent. Methods that enumerate or modify the map lock on the dictionary itself, while
 * the single-key getters read it without locking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using Sony.MemoryCardManagementUtility.PSZ.DataManagement;

namespace Sony.MemoryCardManagementUtility.PSZ.Main
{
    /// <summary>
    /// Describes one card position: the drive's kit ID, up to two serials, the side it occupies and
    /// its storage series. Because it is a struct, the Equals calls in GetDriveName and
    /// Remove(DeviceInfoSerial) compare all five fields.
    /// </summary>
    public struct DeviceInfoSerial
    {
        public string deviceID;  // kit番号
        public string serial_1;
        public string serial_2;

        public T_BOX_LEFT_RIGHT Left_Right;
        public StorageIdentify.StorageSeries Series;

        /// <summary>
        /// Side of the box the card reports; Other is also the fallback the getters return for
        /// unknown drives.
        /// </summary>
        public enum T_BOX_LEFT_RIGHT
        {
            Left,
            Right,
            Other
        }


        public DeviceInfoSerial(string deviceID, string serial_1, string serial_2, T_BOX_LEFT_RIGHT TBOX_LR, StorageIdentify.StorageSeries series)
        {
            this.deviceID = deviceID;
            this.serial_1 = serial_1;
            this.serial_2 = serial_2;
            this.Left_Right = TBOX_LR;
            this.Series = series;
        }
    }

    public class DriveList
    {
        /// <summary>
        /// Keyed by drive name, either a \\.\PhysicalDriveN path or a mount point; the dictionary
        /// also serves as the lock object for every locked method.
        /// </summary>
        private SortedDictionary<string, DeviceInfoSerial> _driveList = new SortedDictionary<string, DeviceInfoSerial>();

        /// <summary>
        /// A duplicate drive name makes SortedDictionary.Add throw. That exception, and any
        /// exception PreCheck rethrows, is caught and logged here, so a failure reaches the caller
        /// only as log lines and no entry is added.
        /// </summary>
        public void Add(string driveName, DeviceInfoSerial mediaId)
        {
            lock (_driveList)
            {
                try
                {
                    // PreCheck may remove a physical entry for the same card before this insert;
                    // its call to Remove re-enters this lock on the same thread, which C# lock
                    // allows.
                    if (PreCheck(driveName, mediaId))
                    {
                        _driveList.Add(driveName, mediaId);
                        SxSDebugLog.WriteLine("[DriveList:Add]Insert Drivers Name" + driveName);
                    }
                }
                catch (Exception e)
                {
                    SxSDebugLog.WriteLine("[DriveList:Add]Fail to Insert Drivers Name" + driveName);
                    SxSDebugLog.WriteLine(e.ToString());
                }
            }
        }

        private bool IsPhysicalDrive(string driveName)
        {
            // The match ignores case, so "\\.\physicaldrive2" also counts as physical; any other
            // name, such as "E:\", is treated as a mount point.
            return driveName.StartsWith(@"\\.\PhysicalDrive", StringComparison.CurrentCultureIgnoreCase);
        }

        // 物理ドライブ、マウントポイント双方のチェック  常に物理優先
        private bool PreCheck(string driveName, DeviceInfoSerial mediaId)
        {
            // Returns false only when the new drive is physical and the same card is already
            // listed under a mount point. It returns true for a new card, for a match of the same
            // kind, and after queuing a listed physical match for removal.
            var ret = true;
            try
            {
                // 指定された形式が物理ドライブであればtrue
                var checkMediaDriveName = IsPhysicalDrive(driveName);
                // コレクション変更中に列挙エラーを防止するため、変更予定のキーを一時的に格納するリストを作成
                List<string> delList = new List<string>();
                foreach (var item in _driveList)
                {
                    // Serials are compared with ==, so two entries whose serials are both null, or
                    // both empty, and whose sides match also count as the same card.
                    if ((item.Value.serial_1 == mediaId.serial_1) &&
                        (item.Value.serial_2 == mediaId.serial_2) &&
                        (item.Value.Left_Right == mediaId.Left_Right))
                    {
                        // A match of the same kind (two mount points or two physical paths) is not
                        // a conflict; the loop keeps looking and the new entry can be added beside
                        // the old one.
                        if (IsPhysicalDrive(item.Key) == checkMediaDriveName)
                        {
                            continue;
                        }

                        SxSDebugLog.WriteLine("[DriveList:PreCheck]" + driveName + "/" + mediaId.serial_1 + "/" + mediaId.serial_2 + "/" + mediaId.Left_Right.ToString());

                        // The new entry is a mount point and the listed one is physical: the
                        // physical entry, which stands for a disk without a volume, is removed and
                        // the mount point is still added.
                        if (checkMediaDriveName == false)
                        {
                            // マウントポイントはスキップさせる
                            // ボックス番号がかぶる場合はマウントポイント情報を削除
                            SxSDebugLog.WriteLine("[DriveList:PreCheck]Remove.", "[DriveList:PreCheck]Remove.");
                            // Example: \\.\PhysicalDrive3 is listed with serials A/B on Left and
                            // E:\ arrives with A/B on Left; PhysicalDrive3 is queued here, removed
                            // after the loop, and Add then inserts E:\.
                            delList.Add(item.Key);
                            // Stops at the first conflicting match, so each call removes at most
                            // one physical entry.
                            break;
                        }

                        // 物理ドライブであれば、マウントポイントを消さずスキップさせる
                        SxSDebugLog.WriteLine("[DriveList:PreCheck]Skip.", "[DriveList:PreCheck]Skip.");
                        // The new entry is physical and a mount point is already listed: the new
                        // entry is not added.
                        ret = false;
                        // Example: E:\ is listed with A/B on Left and \\.\PhysicalDrive3 arrives
                        // with A/B on Left; the loop stops here and Add leaves the list unchanged.
                        break;
                    }
                }
                // 変更予定キーを元にキャッシュから情報を削除
                foreach (var itemW in delList)
                {
                    Remove(itemW);
                }
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine("[DriveList:Add]Fail to pre check" + driveName);
                SxSDebugLog.WriteLine(e.ToString());
                // Rethrown so that Add's catch logs the failure again and skips the insert.
                throw e;
            }
            return ret;
        }

        /// <summary>
        /// Chooses the side by which stored serial equals the given serial, not from the stored
        /// Left_Right: a serial_1 match gives Left, a serial_2 match gives Right, and anything else
        /// gives Other. Example: for an entry with serial_1 "X" and serial_2 "Y", asking for "Y"
        /// returns Right. A null or empty stored serial is never matched.
        /// </summary>
        public DeviceInfoSerial.T_BOX_LEFT_RIGHT GetDispPosition(string drive, string serial)
        {
            if (Contains(drive))
            {
                if ((_driveList[drive].serial_1 != null) && (_driveList[drive].serial_1 != "") && (_driveList[drive].serial_1 == serial))
                {
                    return DeviceInfoSerial.T_BOX_LEFT_RIGHT.Left;
                }
                else if ((_driveList[drive].serial_2 != null) && (_driveList[drive].serial_2 != "") && (_driveList[drive].serial_2 == serial))
                {
                    return DeviceInfoSerial.T_BOX_LEFT_RIGHT.Right;
                }
                else
                {
                    return DeviceInfoSerial.T_BOX_LEFT_RIGHT.Other;
                }
            }
            else
            {
                return DeviceInfoSerial.T_BOX_LEFT_RIGHT.Other;
            }
        }


        /// <summary>
        /// Returns a copy of the stored struct, so changing the result does not change the list.
        /// </summary>
        public DeviceInfoSerial? GetDriveList(string drive)
        {
            if (Contains(drive))
            {
                return _driveList[drive];
            }
            else
            {
                return null;
            }
        }

        public DeviceInfoSerial.T_BOX_LEFT_RIGHT GetLRstatus(string drive)
        {
            if (Contains(drive))
            {
                return _driveList[drive].Left_Right;
            }
            else
            {
                return DeviceInfoSerial.T_BOX_LEFT_RIGHT.Other;
            }
        }
        /// <summary>
        /// Returns null for an unknown drive and also when the stored serial is null or empty, so
        /// callers need only a null check.
        /// </summary>
        public string GetSerialNumber_1(string drive)
        {
            if (Contains(drive))
            {
                var data = _driveList[drive];
                if ((data.serial_1 != null) && (data.serial_1 != ""))
                {
                    return data.serial_1;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Follows the same rules as GetSerialNumber_1, for the second serial.
        /// </summary>
        public string GetSerialNumber_2(string drive)
        {
            if (Contains(drive))
            {
                var data = _driveList[drive];
                if ((data.serial_2 != null) && (data.serial_2 != ""))
                {
                    return data.serial_2;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        public string GetMediaName(string drive)
        {
            if (Contains(drive))
            {
                var itemDrive = _driveList[drive];
                return itemDrive.deviceID;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Copies the keys in sorted order under the lock, so the caller can iterate the result
        /// while other threads change the list.
        /// </summary>
        public List<string> GetList()
        {
            lock (_driveList)
            {
                return _driveList.Keys.ToList();
            }
        }

        /// <summary>
        /// Collects every drive that holds serno in either serial slot. A drive that holds it in
        /// both slots is listed twice, and a null or empty serno gives an empty list.
        /// </summary>
        public List<string> GetList(string serno)
        {
            lock (_driveList)
            {
                var List = new List<string>();
                foreach (var item in _driveList)
                {
                    // サーバ返却のシリアルが設定されているドライブを追加する
                    if ((item.Value.serial_1 == serno) && (item.Value.serial_1 != null) && (item.Value.serial_1 != ""))
                    {
                        List.Add(item.Key);
                    }
                    if ((item.Value.serial_2 == serno) && (item.Value.serial_2 != null) && (item.Value.serial_2 != ""))
                    {
                        List.Add(item.Key);
                    }
                }

                return List;
            }
        }

        /// <summary>
        /// The null guard is needed because SortedDictionary.ContainsKey throws
        /// ArgumentNullException for a null key.
        /// </summary>
        public bool Contains(string DriveName)
        {
            if (DriveName == null)
            {
                return false;
            }
            return _driveList.ContainsKey(DriveName);
        }

        /// <summary>
        /// Removing a name that is not in the list does nothing.
        /// </summary>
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
        /// <summary>
        /// Returns the first drive, in key order, whose entry equals the given value in all fields,
        /// or null when the list is empty or nothing matches.
        /// </summary>
        public string GetDriveName(DeviceInfoSerial MediaDataValue)
        {
            lock (_driveList)
            {
                if (IsNotEmpty() == false)
                {
                    return null;
                }
                else
                {
                    if (_driveList.ContainsValue(MediaDataValue))
                    {
                        foreach (var Drive in _driveList)
                        {
                            if (Drive.Value.Equals(MediaDataValue))
                            {
                                return Drive.Key;
                            }
                        }
                    }
                    return null;
                }
            }

        }

        /// <summary>
        /// Gives the same result as GetList(), building the key list by hand under the lock.
        /// </summary>
        public List<string> GetDriveNameList()
        {
            lock (_driveList)
            {
                var Keys = new List<string>();
                foreach (var item in _driveList)
                {
                    Keys.Add(item.Key);
                }
                return Keys;
            }
        }

        /// <summary>
        /// Removes only the first entry equal to the value and returns at once, which also ends the
        /// enumeration before the changed dictionary could be walked any further.
        /// </summary>
        public void Remove(DeviceInfoSerial mediaDataInfo)
        {
            lock (_driveList)
            {
                if (IsNotEmpty() == false)
                {
                    return;
                }
                foreach (var MediaDataValue in _driveList)
                {
                    if (MediaDataValue.Value.Equals(mediaDataInfo))
                    {
                        if (MediaDataValue.Key == null)
                        {
                            return;
                        }
                        _driveList.Remove(MediaDataValue.Key);
                        return;
                    }
                }
            }
        }

        public bool IsNotEmpty()
        {
            return (_driveList.Count > 0);
        }

        public void Clear()
        {
            _driveList.Clear();
        }
    }
}
