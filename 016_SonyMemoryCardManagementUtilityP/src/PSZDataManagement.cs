/*
 * Reads the disks behind a drive path, keeps a PSZSystemInformation snapshot of each disk's
 * identity, S.M.A.R.T. raw values and lifetime status, and builds DiskInformation records from
 * that snapshot for DataManagementLib. OpenSxSDrive has to succeed first, because it sets
 * IsOpened, and GetFileIndex, CreateUpdateMediaInfo, Update and CreateNewRegistDiskInformation
 * each do nothing useful until that flag is true. One or two disks are accepted. With two disks,
 * the pair is put in the same order as a matching stored record, and the worse lifetime status of
 * the two is written to both sides. A record index selects which stored record
 * CreateUpdateMediaInfo reads and Update writes, and Dispose drops the snapshot.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

using Sony.MemoryCardManagementUtility.PSZ.DataManagement;
using static Sony.MemoryCardManagementUtility.PSZ.Main.StorageIdentify;
using System.Threading;

namespace Sony.MemoryCardManagementUtility.PSZ.Main
{
    public class PSZDataManagement : IDisposable
    {
        /// <summary>
        /// OpenSxSDrive resets this to Unknown at the start of every call and sets it to the first
        /// disk's series only when that disk is accepted.
        /// </summary>
        public StorageSeries Series { get; private set; }
        public string NecessaryVersion;
        /// <summary>
        /// Each accepted open replaces this with a new instance, and Dispose sets it to null.
        /// </summary>
        public PSZSystemInformation SystemInformation = new PSZSystemInformation();

        public bool IsOverLifeTimeLimit { get; set; }
        public bool IsOverLifeTimeWarning { get; set; }
        public bool IsSupportedLifeTime { get; set; }

        /// <summary>
        /// S.M.A.R.Tメッセージ制御
        /// </summary>
        /// <value>
        ///  true:S.M.A.R.Tをチェックをする。 false:S.M.A.R.Tのチェックをしない。
        /// </value>
        public bool EnableSmartMessage { get; private set; }        

        /// <summary>
        /// 指定されたドライブのPSZ情報を取得
        /// </summary>
        /// <param name="drive">ドライブ名</param>
        /// <returns>成否</returns>
        public bool OpenSxSDrive(string drive)
        {
            // A null or empty path is rejected before the lock is taken, and the log records which
            // of the two cases it was.
            if (drive == null || drive == "")
            {
                SxSDebugLog.WriteLine("OpenSxSDrive:Parameter error:" + (drive == null ? "null" : "Empty"));
                return false;
            }
            // The lock statement uses the static Mutex object as an ordinary monitor, so calls to
            // OpenSxSDrive from different instances in the same process run one at a time while
            // they query the disks and write the snapshot.
            lock (singleLock)
            {
                // Only Series and EnableSmartMessage are reset here. SystemInformation and
                // IsOpened are not, so when this call returns false, the values from an earlier
                // successful open are still in place.
                this.Series = StorageSeries.Unknown;
                this.EnableSmartMessage = true;


                List<PSFUtilWrapperTool.DiskInformation> ret = PSFUtilWrapperTool.GetDiskInformation(drive);


                if (ret != null)
                {
                    // A count outside 1..2 starts up to 10 retries, 300 ms apart, which adds about
                    // 3 s of sleeping at most. This retry path runs only when the first result is
                    // non-null; a null first result goes straight to the error branch below.
                    if (ret.Count > 2 || ret.Count < 1)
                    {
                        for (int i = 0; i < 10; i++)
                        {
                            SxSDebugLog.WriteLine("OpenSxSDrive:PSFUtilWrapperTool.GetDiskInformation retry2:"
                                            + drive + "/" + (ret != null ? ret.Count.ToString() : "null")
                                            , "Get disk information retry.");

                            Thread.Sleep(300);
                            // A retry can return null. The loop then keeps going, and the log line
                            // above prints "null" in place of the count.
                            ret = PSFUtilWrapperTool.GetDiskInformation(drive);
                            if ((ret != null) && ((ret.Count == 2) || (ret.Count == 1)))
                            {
                                break;
                            }
                        }
                    }
                }
               
                // If the last result is still null or empty after the retries, the else branch at
                // the end logs the failure and returns false.
                if ((ret != null) && (0 < ret.Count))
                {
                    // Only the first entry's vendor and product IDs are tested, and the test
                    // applies only when the path contains "PHYSICALDRIVE".
                    if (0 <= drive.IndexOf("PHYSICALDRIVE") && MediaIdentify.IsPSZ(ret[0].VendorID, ret[0].ProductID))
                    {
                        // PSZ/X機器と、物理ドライブは組み合わせがおかしいので、対象外にします。
                        return false;
                    }

                    // The count can still be out of range after all 10 retries, for example 3
                    // entries; that case is logged and the call fails.
                    if (ret.Count > 2 || ret.Count < 1)
                    {
                        SxSDebugLog.WriteLine("OpenSxSDrive:Disk information count error:" + drive + "/" + ret.Count.ToString());
                        return false;
                    }
                    //一台挿入
                    if (ret.Count == 2)
                    {
                        // T-BOX媒体以外は非サポート
                        if (ret[0].Series != StorageSeries.TBox)
                        {
                            // Only ret[0]'s series is checked against TBox on the two-disk path.
                            return false;
                        }
                        this.Series = ret[0].Series;
                        
                        DataManagementLib.SerialNumberStructEx exList;
                        // The key for each disk is SerialNo, FWVersion and DiskModelName joined
                        // with no separator. SerialNumberEx_1/_2 store this same form, and
                        // GetFileIndex searches with it.
                        exList.Serial_1 = ret[0].SerialNo + ret[0].FWVersion + ret[0].DiskModelName;
                        exList.Serial_2 = ret[1].SerialNo + ret[1].FWVersion + ret[1].DiskModelName;
                        ushort result_index = 0;
                        bool IsFind = DataManagementLib.SearchEx(exList, ref result_index, true);

                        // S/Nで逆になっていたら入れ替える
                        DiskInformation data = null;
                        int info0 = 0;
                        int info1 = 1;
                        // The && chain means Read runs only after a successful search that
                        // returned an index other than 65535, and data.Info is read only when Read
                        // succeeded. If the stored record's first serial equals the second disk's
                        // key, the disks are swapped so that side 1 of the snapshot lines up with
                        // side 1 of the record. Left_Right is never set back to Left here, so once
                        // it is Right it stays Right on later opens of the same instance.
                        if (IsFind && result_index != 65535 && DataManagementLib.Read(result_index, ref data) && data.Info.SerialNumberEx_1 == exList.Serial_2)
                        {
                            info0 = 1;
                            info1 = 0;
                            //2台挿しの時にR側が戻らない
                            Left_Right = DeviceInfoSerial.T_BOX_LEFT_RIGHT.Right;
                        }

                        // AssemblyDate_1 starts as 16 zero bytes, and CreateAssemblyDate later
                        // formats its first 12 bytes.
                        this.SystemInformation = new PSZSystemInformation();
                        this.SystemInformation.AssemblyDate_1 = new byte[16];
                        this.SystemInformation.pid_1 = ret[info0].ProductID;
                        this.SystemInformation.totalsector_1 = ret[info0].TotalSector;
                        this.SystemInformation.sectorsize_1 = ret[info0].SectorSize;
                        this.SystemInformation.SerialNumberEx_1 = ret[info0].SerialNo + ret[info0].FWVersion + ret[info0].DiskModelName;
                        this.SystemInformation.DiskModelName_1 = ret[info0].DiskModelName;
                        this.SystemInformation.vid_1 = ret[info0].VendorID;
                        this.SystemInformation.DiskStatus_1 = ret[info0].DiskStatus;
                        this.SystemInformation.raid_1 = ret[info0].Raid;
                        this.SystemInformation.GsenseErrorRate_1 = ret[info0].BFRawValue;
                        // On a fresh read the _old values start out equal to the current ones.
                        // CreateUpdateMediaInfo is where stored and new values differ.
                        this.SystemInformation.GsenseErrorRate_1_old = ret[info0].BFRawValue;
                        this.SystemInformation.UnsafeShutdownCount_1 = ret[info0].C0RawValue;
                        this.SystemInformation.UnsafeShutdownCount_1_old = ret[info0].C0RawValue;
                        // cnt holds the number of disks in the pair, which is 2 on this path.
                        this.SystemInformation.cnt = ret.Count;
                        //旧
                        if (this.SystemInformation.DiskStatus_1 == PSZMediaStatusLib.PSZMediaStatus.Good)
                        {
                            // Any DiskStatus other than Good, Warning or Bad maps to "NotSupport",
                            // so LifetimeStatus_1 always holds one of these four strings before
                            // the switch.
                            this.SystemInformation.LifetimeStatus_1 = "Good";
                        }
                        else if (this.SystemInformation.DiskStatus_1 == PSZMediaStatusLib.PSZMediaStatus.Warning)
                        {
                            this.SystemInformation.LifetimeStatus_1 = "Warning";
                        }
                        else if (this.SystemInformation.DiskStatus_1 == PSZMediaStatusLib.PSZMediaStatus.Bad)
                        {
                            this.SystemInformation.LifetimeStatus_1 = "Bad";
                        }
                        else
                        {
                            this.SystemInformation.LifetimeStatus_1 = "NotSupport";
                        }

                        this.SystemInformation.AssemblyDate_2 = new byte[16];
                        this.SystemInformation.pid_2 = ret[info1].ProductID;
                        this.SystemInformation.totalsector_2 = ret[info1].TotalSector;
                        this.SystemInformation.sectorsize_2 = ret[info1].SectorSize;
                        this.SystemInformation.SerialNumberEx_2 = ret[info1].SerialNo + ret[info1].FWVersion + ret[info1].DiskModelName;
                        this.SystemInformation.DiskModelName_2 = ret[info1].DiskModelName;
                        this.SystemInformation.vid_2 = ret[info1].VendorID;
                        this.SystemInformation.DiskStatus_2 = ret[info1].DiskStatus;
                        this.SystemInformation.raid_2 = ret[info1].Raid;
                        this.SystemInformation.GsenseErrorRate_2 = ret[info1].BFRawValue;
                        this.SystemInformation.UnsafeShutdownCount_2 = ret[info1].C0RawValue;
                        this.SystemInformation.GsenseErrorRate_2_old = ret[info1].BFRawValue;
                        this.SystemInformation.UnsafeShutdownCount_2_old = ret[info1].C0RawValue;

                        //右と左で状態が異なったら、表示が悪いのを採用する
                        switch (this.SystemInformation.DiskStatus_2)
                        {
                            case PSZMediaStatusLib.PSZMediaStatus.Good:
                                if (this.SystemInformation.LifetimeStatus_1 == "Good")
                                {
                                    this.SystemInformation.LifetimeStatus_2 = "Good";
                                }
                                else
                                {
                                    // Side 2 is Good, so it takes side 1's status, which is at
                                    // least as bad.
                                    this.SystemInformation.LifetimeStatus_2 = this.SystemInformation.LifetimeStatus_1;
                                }
                                break;
                            case PSZMediaStatusLib.PSZMediaStatus.Warning:
                                if (this.SystemInformation.LifetimeStatus_1 == "Good")
                                {
                                    this.SystemInformation.LifetimeStatus_1 = "Warning";
                                    this.SystemInformation.LifetimeStatus_2 = "Warning";
                                }
                                else if (this.SystemInformation.LifetimeStatus_1 == "Warning")
                                {
                                    this.SystemInformation.LifetimeStatus_2 = "Warning";
                                }
                                else
                                {
                                    // Side 1 is Bad or NotSupport, and both of those outrank
                                    // Warning.
                                    this.SystemInformation.LifetimeStatus_2 = this.SystemInformation.LifetimeStatus_1;
                                }
                                break;
                            case PSZMediaStatusLib.PSZMediaStatus.Bad:
                                if (this.SystemInformation.LifetimeStatus_1 == "Good" ||
                                    this.SystemInformation.LifetimeStatus_1 == "Warning")
                                {
                                    this.SystemInformation.LifetimeStatus_1 = "Bad";
                                    this.SystemInformation.LifetimeStatus_2 = "Bad";
                                }
                                else if (this.SystemInformation.LifetimeStatus_1 == "Bad")
                                {
                                    this.SystemInformation.LifetimeStatus_2 = "Bad";
                                }
                                else
                                {
                                    // Side 1 is NotSupport, which outranks Bad.
                                    this.SystemInformation.LifetimeStatus_2 = this.SystemInformation.LifetimeStatus_1;
                                }
                                break;
                            default:
                                if (this.SystemInformation.LifetimeStatus_1 == "Good" ||
                                    this.SystemInformation.LifetimeStatus_1 == "Warning" ||
                                    this.SystemInformation.LifetimeStatus_1 == "Bad")
                                {
                                    this.SystemInformation.LifetimeStatus_1 = "NotSupport";
                                    this.SystemInformation.LifetimeStatus_2 = "NotSupport";
                                }
                                else if (this.SystemInformation.LifetimeStatus_1 == "NotSupport")
                                {
                                    this.SystemInformation.LifetimeStatus_2 = "NotSupport";
                                }
                                break;
                        }
                    }
                    else if (ret.Count == 1)
                    {
                        // T-BOX媒体以外は非サポート
                        if (ret[0].Series != StorageSeries.TBox &&
                            ret[0].Series != StorageSeries.PSZ)
                        {
                            // A single disk is accepted when its series is either TBox or PSZ.
                            return false;
                        }

                        this.Series = ret[0].Series;
                        
                        this.SystemInformation = new PSZSystemInformation();
                        this.SystemInformation.AssemblyDate_1 = new byte[16];
                        this.SystemInformation.pid_1 = ret[0].ProductID;
                        this.SystemInformation.totalsector_1 = ret[0].TotalSector;
                        this.SystemInformation.sectorsize_1 = ret[0].SectorSize;
                        this.SystemInformation.SerialNumberEx_1 = ret[0].SerialNo + ret[0].FWVersion + ret[0].DiskModelName;
                        this.SystemInformation.DiskModelName_1 = ret[0].DiskModelName;
                        this.SystemInformation.vid_1 = ret[0].VendorID;
                        this.SystemInformation.DiskStatus_1 = ret[0].DiskStatus;
                        this.SystemInformation.raid_1 = ret[0].Raid;
                        this.SystemInformation.GsenseErrorRate_1 = ret[0].BFRawValue;
                        this.SystemInformation.UnsafeShutdownCount_1 = ret[0].C0RawValue;
                        this.SystemInformation.GsenseErrorRate_1_old = ret[0].BFRawValue;
                        this.SystemInformation.UnsafeShutdownCount_1_old = ret[0].C0RawValue;
                        // cnt is 1 here, so the second-side fields below hold only placeholders.
                        this.SystemInformation.cnt = ret.Count;

                        //旧
                        if (this.SystemInformation.DiskStatus_1 == PSZMediaStatusLib.PSZMediaStatus.Good)
                        {
                            this.SystemInformation.LifetimeStatus_1 = "Good";
                        }
                        else if (this.SystemInformation.DiskStatus_1 == PSZMediaStatusLib.PSZMediaStatus.Warning)
                        {
                            this.SystemInformation.LifetimeStatus_1 = "Warning";
                        }
                        else if (this.SystemInformation.DiskStatus_1 == PSZMediaStatusLib.PSZMediaStatus.Bad)
                        {
                            this.SystemInformation.LifetimeStatus_1 = "Bad";
                        }
                        else
                        {
                            this.SystemInformation.LifetimeStatus_1 = "NotSupport";
                        }

                        // T-BOX媒体の場合はS.M.A.R.T.チェックをしない
                        if (ret[0].Series == StorageSeries.TBox)
                        {
                             // A single TBox disk is recorded as "Bad" whatever status the disk
                             // reported, and S.M.A.R.T. messages are turned off for it.
                             this.SystemInformation.LifetimeStatus_1 = "Bad";
                             this.EnableSmartMessage = false;
                        }
                        

                        // Side 2 is filled with empty strings, zeros, Good status and
                        // RAIDSetting.NotSupported. Records built from this snapshot, and the
                        // search key in GetFileIndex, carry these placeholders for a single disk.
                        this.SystemInformation.AssemblyDate_2 = new byte[16];
                        this.SystemInformation.pid_2 = string.Empty;
                        this.SystemInformation.totalsector_2 = 0;
                        this.SystemInformation.sectorsize_2 = 0;
                        this.SystemInformation.SerialNumberEx_2 = string.Empty;
                        this.SystemInformation.DiskModelName_2 = string.Empty;
                        this.SystemInformation.vid_2 = string.Empty;
                        this.SystemInformation.DiskStatus_2 = PSZMediaStatusLib.PSZMediaStatus.Good;
                        this.SystemInformation.raid_2 = RAIDSetting.NotSupported;
                        this.SystemInformation.GsenseErrorRate_2 = 0;
                        this.SystemInformation.UnsafeShutdownCount_2 = 0;
                        this.SystemInformation.GsenseErrorRate_2_old = 0;
                        this.SystemInformation.UnsafeShutdownCount_2_old = 0;
                        // With one disk, side 2's status simply mirrors side 1, including the
                        // forced "Bad" for a single TBox disk.
                        this.SystemInformation.LifetimeStatus_2 = this.SystemInformation.LifetimeStatus_1;
                    }
                }
                else
                {
                    SxSDebugLog.WriteLine("OpenSxSDrive:PSFUtilWrapperTool.GetDiskInformation error" + drive, "Get disk information error." + drive);
                    return false;
                }
            }

            // This line is reached only after an accepted one- or two-disk read. Every earlier
            // return false leaves IsOpened as it was.
            this.IsOpened = true;
            

            return true;
        }

        /// <summary>
        /// 5.4以前の新規登録判定を行います。
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public static bool IsNewRegist(ushort index)
        {
            // The index counts as a new registration only when it equals the configured
            // NumberMediaNotFound value.
            return (index == Properties.Settings.Default.NumberMediaNotFound);
        }

        /// <summary>
        /// LifeTimeの部分を比較する
        /// </summary>
        /// <param name="lifeTimeStatus"></param>
        /// <param name="TargetValue"></param>
        /// <returns>true:限界値　｜　false:限界値を越えていない</returns>
        public static bool CompareLifeTime(string lifeTimeStatus, long TargetValue)
        {
            try
            {
                // Every "%" is removed before parsing, and the threshold itself counts as not over
                // the limit. For example, "85%" with TargetValue 80 returns true, while "80%"
                // returns false. Text such as "Good", or a null string, throws; the exception is
                // logged and the method returns false.
                if (long.Parse(lifeTimeStatus.Replace("%", string.Empty)) <= TargetValue)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine(string.Format("Fail to Compare LifeTime [{0}]", lifeTimeStatus));
                SxSDebugLog.WriteLine(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// 現在使用中のドライブの番号の取得
        /// </summary>
        /// <param name="index">番号</param>
        /// <returns>成功:true　失敗:false</returns>
        public bool GetFileIndex(ref ushort index)
        {
            // Open済みか
            if (!IsOpened)
            {
                // When the drive is not open, index is left as the caller passed it.
                return false;
            }

            DataManagementLib.SerialNumberStructEx exList;
            exList.Serial_1 = this.SystemInformation.SerialNumberEx_1;
            exList.Serial_2 = this.SystemInformation.SerialNumberEx_2;
            // The key pair comes from the snapshot, so a single-disk drive searches with an empty
            // second serial.
            return DataManagementLib.SearchEx(exList, ref index, true);
        }

        /// <summary>
        /// 更新用ディスク情報作成
        /// </summary>
        public DiskInformation CreateUpdateMediaInfo(ushort index)
        {
            if (!IsOpened)
            {
                SxSDebugLog.WriteLine(this.ToString() + "UPD] Not init.");
                return null;
            }

            DiskInformation diskInfo = new DiskInformation();
            // Read's return value is not checked. Fields not assigned below keep whatever Read
            // left in diskInfo, such as name, comment, registration date and serials.
            DataManagementLib.Read(index, ref diskInfo);

            MediaIdentify mediaIdentify = new MediaIdentify(this.SystemInformation);

            StringBuilder str = new StringBuilder();

            // 更新日時
            // SxS・紐付け情報は更新する
            diskInfo.Data.ModelName = mediaIdentify.ModelNameString != string.Empty
                                      ? mediaIdentify.ModelNameString : this.STR_NO_SUPPORT;
            // LastUpdated keeps a two-digit year and no seconds. LastUpdatedDetail stores the
            // DateTime.ToBinary value, which keeps full precision. Each line calls DateTime.Now
            // separately, so the two values can differ slightly.
            diskInfo.Data.LastUpdated = DateTime.Now.ToString("yy/MM/dd HH:mm", CultureInfo.InvariantCulture);
            diskInfo.Data.LastUpdatedDetail = DateTime.Now.ToBinary();
            // Only LifetimeStatus_1 is used. After OpenSxSDrive it already holds the worse status
            // of the two sides.
            diskInfo.Data.LifetimeStatus = this.CreateRewritingLifeTime();
            diskInfo.Data.ApplicationDataRAID = mediaIdentify.GetRAID(this.SystemInformation.raid_1);
            // Both sides get the same AlternativeRate value from the snapshot.
            diskInfo.Info.AlternativeRate_1 = this.SystemInformation.AlternativeRate;
            // The stored values must be copied into the _old fields before the new readings
            // overwrite them. If the order were reversed, old and new would both end up as the new
            // reading.
            diskInfo.Info.GsenseErrorRate_1_old = diskInfo.Info.GsenseErrorRate_1;
            diskInfo.Info.UnsafeShutdownCount_1_old = diskInfo.Info.UnsafeShutdownCount_1;
            diskInfo.Info.GsenseErrorRate_1 = this.SystemInformation.GsenseErrorRate_1;
            diskInfo.Info.UnsafeShutdownCount_1 = this.SystemInformation.UnsafeShutdownCount_1;
            diskInfo.Info.AlternativeRate_2 = this.SystemInformation.AlternativeRate;
            diskInfo.Info.GsenseErrorRate_2_old = diskInfo.Info.GsenseErrorRate_2;
            diskInfo.Info.UnsafeShutdownCount_2_old = diskInfo.Info.UnsafeShutdownCount_2;
            diskInfo.Info.GsenseErrorRate_2 = this.SystemInformation.GsenseErrorRate_2;
            diskInfo.Info.UnsafeShutdownCount_2 = this.SystemInformation.UnsafeShutdownCount_2;
            return diskInfo;
        }
        /// <summary>
        /// 現在利用しているmxpに関する情報を登録します。
        /// 既存の場合は、更新を行います。
        /// 
        /// 正常がtrue
        /// 失敗がfalse
        /// </summary>
        /// <param name="lastUpdateDate">最終更新日時</param>
        public bool Update(ushort index, DiskInformation mediaInfo)
        {
            // Update only checks that the drive is open and then forwards the write.
            if (!IsOpened)
            {
                SxSDebugLog.WriteLine(this.ToString() + "UPD] Not init.");
                return false;
            }

            // The result is DataManagementLib.Update's own success flag, returned unchanged.
            bool Ret = DataManagementLib.Update(index, mediaInfo);

            return Ret;
        }


        /// <summary>
        /// 更新用ディスク情報作成
        /// </summary>
        public DiskInformation CreateNewRegistDiskInformation()
        {
            // When the drive is not open, the method logs and returns null, so callers must check
            // for null.
            if (!IsOpened)
            {
                SxSDebugLog.WriteLine(this.ToString() + "Create new resist] Not init.");
                return null;
            }

            MediaIdentify mediaIdentify = new MediaIdentify(this.SystemInformation);
            DiskInformation mediaInfo = new DiskInformation();
            StringBuilder str = new StringBuilder();

            // 新規登録
            mediaInfo.Data.Name = string.Empty;
            mediaInfo.Data.Comment = string.Empty;
            // Unlike CreateUpdateMediaInfo, ModelName here gets no STR_NO_SUPPORT fallback, so it
            // may be empty.
            mediaInfo.Data.Series = this.GetDATA_Series();
            mediaInfo.Data.ModelName = this.Get_DATA_ModelName();
            mediaInfo.Data.LastUpdated = DateTime.Now.ToString("yy/MM/dd HH:mm", CultureInfo.InvariantCulture);
            mediaInfo.Data.LastUpdatedDetail = DateTime.Now.ToBinary();
            // Registration and last-update times use the same format, each taken from its own
            // DateTime.Now call.
            mediaInfo.Data.RegisteredDate = DateTime.Now.ToString("yy/MM/dd HH:mm", CultureInfo.InvariantCulture);
            mediaInfo.Data.RegisteredDateDetail = DateTime.Now.ToBinary();
            mediaInfo.Data.LifetimeStatus = this.CreateRewritingLifeTime();
            mediaInfo.Data.ApplicationDataRAID = mediaIdentify.GetRAID(this.SystemInformation.raid_1);
            mediaInfo.Info.SerialNumberEx_1 = this.SystemInformation.SerialNumberEx_1;
            // Both sides are formatted from AssemblyDate_1, and both model names are empty.
            mediaInfo.Info.AssemblyDate_1 = this.CreateAssemblyDate();
            mediaInfo.Info.ModelName_1 = this.CreateModelName();
            mediaInfo.Info.AlternativeRate_1 = this.SystemInformation.AlternativeRate;
            mediaInfo.Info.pid_1 = this.SystemInformation.pid_1;
            mediaInfo.Info.totalsector_1 = this.SystemInformation.totalsector_1;
            mediaInfo.Info.sectorsize_1 = this.SystemInformation.sectorsize_1;
            mediaInfo.Info.vid_1 = this.SystemInformation.vid_1;
            mediaInfo.Info.GsenseErrorRate_1 = this.SystemInformation.GsenseErrorRate_1;
            mediaInfo.Info.UnsafeShutdownCount_1 = this.SystemInformation.UnsafeShutdownCount_1;
            // On a fresh open these _old values equal the current readings, because OpenSxSDrive
            // copies the same raw values into both.
            mediaInfo.Info.GsenseErrorRate_1_old = this.SystemInformation.GsenseErrorRate_1_old;
            mediaInfo.Info.UnsafeShutdownCount_1_old = this.SystemInformation.UnsafeShutdownCount_1_old;
            mediaInfo.Info.SerialNumberEx_2 = this.SystemInformation.SerialNumberEx_2;
            mediaInfo.Info.AssemblyDate_2 = this.CreateAssemblyDate();
            mediaInfo.Info.ModelName_2 = this.CreateModelName();
            mediaInfo.Info.AlternativeRate_2 = this.SystemInformation.AlternativeRate;
            mediaInfo.Info.pid_2 = this.SystemInformation.pid_2;
            mediaInfo.Info.totalsector_2 = this.SystemInformation.totalsector_2;
            mediaInfo.Info.sectorsize_2 = this.SystemInformation.sectorsize_2;
            mediaInfo.Info.vid_2 = this.SystemInformation.vid_2;
            mediaInfo.Info.GsenseErrorRate_2 = this.SystemInformation.GsenseErrorRate_2;
            mediaInfo.Info.UnsafeShutdownCount_2 = this.SystemInformation.UnsafeShutdownCount_2;
            mediaInfo.Info.GsenseErrorRate_2_old = this.SystemInformation.GsenseErrorRate_2_old;
            mediaInfo.Info.UnsafeShutdownCount_2_old = this.SystemInformation.UnsafeShutdownCount_2_old;

            return mediaInfo;
        }

        #region 従来のロジック
        private string GetDATA_Series()
        {
            MediaIdentify mediaIdentify = new MediaIdentify(this.SystemInformation);

            return mediaIdentify.SeriesString;
        }

        private string Get_DATA_ModelName()
        {
            MediaIdentify mediaIdentify = new MediaIdentify(this.SystemInformation);

            return mediaIdentify.ModelNameString;
        }

        /// <summary>
        /// ライフタイム状況
        /// </summary>
        /// <returns></returns>
        private string CreateRewritingLifeTime()
        {
            // The status string is converted to a PSZMediaStatus and back, so the stored text is
            // whatever PSZMediaStatusLib produces for LifetimeStatus_1.
            return PSZMediaStatusLib.GetMediaStatusStr(PSZMediaStatusLib.GetMediaStatus(this.SystemInformation.LifetimeStatus_1));
        }


        /// <summary>
        /// モデル名（情報は空ですがフィールドは確保します）
        /// </summary>
        /// <returns></returns>
        private string CreateModelName()
        {
            // The field is written as an empty string in both new-record slots.
            return string.Empty;
        }

        /// <summary>
        /// 組み立て日付
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// 既存のロジックから流用していますが、本当にこんな処理が必要なのかは、不明です。
        /// </remarks>
        private string CreateAssemblyDate()
        {
            // The first 12 bytes become two uppercase hex digits each, giving 24 characters (a
            // byte of 0x0A becomes "0A"). Bytes 12 to 15 are not used. The method needs
            // SystemInformation and AssemblyDate_1 to be non-null with at least 12 bytes.
            StringBuilder str = new StringBuilder();

            str.Append(this.SystemInformation.AssemblyDate_1[0].ToString("X2"));
            str.Append(this.SystemInformation.AssemblyDate_1[1].ToString("X2"));
            str.Append(this.SystemInformation.AssemblyDate_1[2].ToString("X2"));
            str.Append(this.SystemInformation.AssemblyDate_1[3].ToString("X2"));
            str.Append(this.SystemInformation.AssemblyDate_1[4].ToString("X2"));
            str.Append(this.SystemInformation.AssemblyDate_1[5].ToString("X2"));
            str.Append(this.SystemInformation.AssemblyDate_1[6].ToString("X2"));
            str.Append(this.SystemInformation.AssemblyDate_1[7].ToString("X2"));
            str.Append(this.SystemInformation.AssemblyDate_1[8].ToString("X2"));
            str.Append(this.SystemInformation.AssemblyDate_1[9].ToString("X2"));
            str.Append(this.SystemInformation.AssemblyDate_1[10].ToString("X2"));
            str.Append(this.SystemInformation.AssemblyDate_1[11].ToString("X2"));

            return str.ToString();
        }
        #endregion

        #region Disposableインタフェースの実装

        /// <summary>
        /// リソースを解放する。
        /// </summary>
        public void Dispose()
        {
            // The disposing flag makes every call after the first one do nothing.
            if (this.disposing == false)
            {
                this.Dispose(this.disposing);
            }
        }

        /// <summary>
        /// リソースを解放する。
        /// </summary>
        /// <param name="disposing">アンマネージドリソースだけを解放する場合はFalse、それ以外はTrue。</param>
        private void Dispose(bool disposing)
        {
            if (this.disposing == false)
            {
                // Only the snapshot reference is dropped. IsOpened, Series and Left_Right keep
                // their values.
                this.SystemInformation = null;
                // Dispose処理までは実施しない

                // 情報保持用のStructにはProperties情報がなくせっていする暇がないので、直接参照するような形になってしまう。
                // 一応、Disposeのリリースは作る。

                this.disposing = true;
            }
        }

        #endregion

        //初めからMemoryCard接続で立ち上がった時にエラーダイアログを表示させない為、
        //この段階で生成しておく
        private static System.Threading.Mutex singleLock = new Mutex(
            true, "Sony.MemoryCardManagementUtility.PSZ.Main.PSZDataManagement");

        #region フィールド
        /// <summary>
        /// This is the text CreateUpdateMediaInfo stores as ModelName when MediaIdentify returns an
        /// empty model name.
        /// </summary>
        private string STR_NO_SUPPORT = Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0000");
        /// <summary>
        /// OpenSxSDrive sets this after an accepted read. The record-building and search methods
        /// refuse to run until it is true.
        /// </summary>
        private bool IsOpened = false;    // 情報を取得したか？

        /// <summary>
        /// Defaults to Left. OpenSxSDrive changes it to Right when the two disks are swapped to
        /// match a stored record.
        /// </summary>
        public DeviceInfoSerial.T_BOX_LEFT_RIGHT Left_Right = DeviceInfoSerial.T_BOX_LEFT_RIGHT.Left;

        // 廃棄済みフラグ
        private bool disposing = false;
        #endregion
    }
}
