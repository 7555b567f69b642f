/*
 * Opens a memory card drive, checks that it is a supported card with media present, and records
 * its update, registration and lifetime state. OpenSxSDrive must succeed first, because it sets
 * IsOpened, which SetFileIndex, CreateUpdateMediaInfo, Update and CreateNewRegistMediaInfo check
 * before doing any work. Those methods build MediaInfo records from the SystemInformaion,
 * VenderSpec and SxSRegister objects that OpenSxSDrive filled, and read or write them through
 * DataManagementLib by file index. The static helpers decode lifetime values and write lifetime
 * data for a record. A process-wide static lock lets only one OpenSxSDrive run at a time.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;

using SxSAccessLib = Sony.MemoryCardManagementUtility.SxS.SxSAccess.SxSAccessLib;

namespace Sony.MemoryCardManagementUtility.SxS.Main
{
    /// <summary>
    /// メモリカードとの接続状況などを管理する
    /// </summary>
    public class SxSDataManagement : IDisposable
    {
        #region プロパティ
        /// <summary>
        /// メモリカードの更新可否情報
        /// </summary>
        public bool NeedUpdate;

        /// <summary>
        /// メモリカードが利用可否情報
        /// </summary>
        public bool CanRegister;

        /// <summary>
        /// メモリカードの種別
        /// </summary>
        public SxSAccessLib.DeviceType Type;

        /// <summary>
        /// 現在のUtilityのバージョン
        /// </summary>
        public string CurrentVersion;

        /// <summary>
        /// 要求されるUtilityのバージョン
        /// </summary>
        public string NecessaryVersion;

        /// <summary>
        /// 利用限界(上限)に達しているかの判定を保持する
        /// </summary>
        public bool IsOverLifeTimeLimit { get; set; }

        /// <summary>
        /// 利用限界(警報)に達しているかの判定を保持する
        /// </summary>
        public bool IsOverLifeTimeWarning { get; set; }

        /// <summary>
        /// True only when the card's lifetime status has its top bit (0x8000) set; it is set by
        /// CheckLifeTime.
        /// </summary>
        public bool IsSupportedLifeTime { get; set; }

        /// <summary>
        /// Access用クラス
        /// </summary>
        public SxSAccessLib AccessLibInstance;

        /// <summary>
        /// 基本情報
        /// </summary>
        public Sony.MemoryCardManagementUtility.SxS.SxSAccess.SxSSystemInformaion SystemInformaion;

        /// <summary>
        /// ベンダ情報
        /// </summary>
        public Sony.MemoryCardManagementUtility.SxS.SxSAccess.SxSVenderSpecInformation VenderSpec;

        /// <summary>
        /// SXS識別番号
        /// </summary>
        public Sony.MemoryCardManagementUtility.SxS.SxSAccess.SxSRegisterInformation SxSRegister;

        #endregion

        #region preprivate

        /// <summary>
        /// Loaded once in the constructor. It fills fields that cannot be identified, and it also
        /// marks records whose identity CreateUpdateMediaInfo should retry.
        /// </summary>
        private string STR_NO_SUPPORT;

        #endregion

        #region コンストラクタ
        
        /// <summary>
        /// Creates the access library and the three empty information objects that OpenSxSDrive
        /// fills through IsSxS.
        /// </summary>
        public SxSDataManagement()
        {
            this.STR_NO_SUPPORT = Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0000");
            this.AccessLibInstance = new Sony.MemoryCardManagementUtility.SxS.SxSAccess.SxSAccessLib();
            this.SystemInformaion = new Sony.MemoryCardManagementUtility.SxS.SxSAccess.SxSSystemInformaion();
            this.VenderSpec = new Sony.MemoryCardManagementUtility.SxS.SxSAccess.SxSVenderSpecInformation();
            this.SxSRegister = new Sony.MemoryCardManagementUtility.SxS.SxSAccess.SxSRegisterInformation();
        }
        #endregion

        #region メソッド

        /// <summary>
        /// 接続情報を更新する
        /// </summary>
        /// <returns>失敗時false,成功時true</returns>
        public bool OpenSxSDrive(string drive)
        {
            // Holds the lock on the shared static object for the whole open, check and close
            // sequence, so concurrent calls on any instance run one after another.
            lock (singleLock)
            {
                #region Open

                // This early failure returns without closing or disposing; later failures do both.
                if (!this.AccessLibInstance.SxSOpen(drive))
                {
                    SxSDebugLog.WriteLine(this.ToString() + ": OpenSxSDrive] Fail to open drive : " + drive);
                    return false;
                }

                // After this branch, Dispose has set AccessLibInstance, SystemInformaion and
                // VenderSpec to null.
                if (!this.AccessLibInstance.IsSxSDrive())
                {
                    SxSDebugLog.WriteLine(this.ToString() + ": OpenSxSDrive] Drive is not SxS Drive : " + drive);
                    this.AccessLibInstance.SxSClose();
                    this.Dispose();
                    return false;
                }
                #endregion

                #region メディア状態チェック
                // Filled by the test command through ref; the value is not used after the call.
                uint ModifyCount = 0;

                // メディア状態をチェックする
                if(!AccessLibInstance.SCSICmdTestUnitReady(ref ModifyCount))
                {
                    SxSDebugLog.WriteLine(this.ToString() + ": OpenSxSDrive] There is no media : " + drive);
                    this.AccessLibInstance.SxSClose();
                    this.Dispose();
                    return false;
                }
                #endregion

                #region check update
                SxSAccess.SxSAccessLib.UpdateStatus Updated = SxSAccess.SxSAccessLib.UpdateStatus.NONE;
                // Type, CurrentVersion and NecessaryVersion are written directly through ref.
                // NOT_USE blocks registration and RECOMMEND allows it; both ask for an update, and
                // any other status allows registration without one.
                if (this.AccessLibInstance.IsOldDevice(ref Updated, ref this.Type, ref this.CurrentVersion, ref this.NecessaryVersion))
                {
                    if (Updated == SxSAccess.SxSAccessLib.UpdateStatus.NOT_USE)
                    {
                        this.NeedUpdate = true;
                        this.CanRegister = false;
                    }
                    else if (Updated == SxSAccess.SxSAccessLib.UpdateStatus.RECOMMEND)
                    {
                        this.NeedUpdate = true;
                        this.CanRegister = true;
                    }
                    else
                    {
                        this.NeedUpdate = false;
                        this.CanRegister = true;
                    }
                }
                else
                {
                    // NeedUpdate is left at its previous value here. The method still reaches the
                    // end and returns true, so callers must check CanRegister as well as the
                    // result.
                    this.CanRegister = false;
                    SxSDebugLog.WriteLine(this.ToString() + ": OpenSxSDrive] Fail to check old version");
                }

                if (this.CanRegister)
                {

                    // Fills SystemInformaion, VenderSpec and SxSRegister, which CheckLifeTime and
                    // the MediaInfo builders read afterwards.
                    if (!this.AccessLibInstance.IsSxS(this.SystemInformaion, this.VenderSpec, this.SxSRegister))
                    {
                        SxSDebugLog.WriteLine(this.ToString() + ": OpenSxSDrive]  Inserted media is not SxS : " + drive);
                        this.AccessLibInstance.SxSClose();
                        this.Dispose();
                        this.CanRegister = false;
                        return false;
                    }
                    this.CheckLifeTime();
                }
                #endregion

                // The drive is closed again on success. Later methods use only the values stored
                // during this call.
                this.AccessLibInstance.SxSClose();

                // Sets IsOpened and returns true in one step.
                return (this.IsOpened = true);
            }
        }

        #region IsNewRegist private static
        /// <summary>
        /// True when the index equals the NumberMediaNotFound value from the application settings.
        /// </summary>
        public static bool IsNewRegist(UInt16 index)
        {
            return (index == Properties.Settings.Default.NumberMediaNotFound);
        }
        #endregion

        #region GetTime private static
        /// <summary>
        /// Turns a raw status into the remaining percentage. For example, 0x801E masks to 30 and
        /// gives 70, and any masked value of 100 or more gives 0.
        /// </summary>
        public static int GetLifeTimeValue(object OriginalValue)
        {
            int result;
            // Unboxing requires a boxed UInt16; any other boxed type throws InvalidCastException.
            // The mask drops the top bit.
            int tempResult = ((UInt16)OriginalValue) & 0x7FFF;

            if (tempResult >= 100) result = 0;
            else result = 100 - tempResult;

            return result;
        }
        #endregion

        #region RegistLifeTime private static
        /// <summary>
        /// 変化値をファイルに反映する
        /// 静的関数として実装しているので注意する
        /// </summary>
        /// <param name="Index">ファイルのインデックス番号</param>
        /// <param name="MediaInformation">メモリカードの情報</param>
        /// <returns>成功：true　失敗：false</returns>
        public static bool RegistLifeTime(UInt16 Index, DataManagement.MediaInfo MediaInformation)
        {
            // Passes the record's stored lifetime status, lifetime information and alternative
            // rate, with a fixed 0 as the last argument, and returns the library's result.
            return DataManagement.DataManagementLib.WriteLifetime(Index,
                                                                  MediaInformation.Info.LifetimeStatus,
                                                                  MediaInformation.Spec.LifetimeInformation,
                                                                  MediaInformation.Info.AlternativeRate,
                                                                  0
                                                                 );
        }
        #endregion

        #region CheckLifeTime

        /// <summary>
        /// 残利用限界を警告値・限界値と比較
        /// </summary>
        private void CheckLifeTime()
        {
            // The top bit says whether the low 15 bits hold a usage value at all.
            int tempByte = (this.SystemInformaion.LifetimeStatus & 0x8000);
            // The threshold is read from the saved setting each time this runs, so it reflects the
            // value last stored by the configuration window.
            int CautionValue = SxSSettingManager.GetRewritingLifeCaution();

            if (tempByte == 0x8000)
            {
                int tempLifeTime = (this.SystemInformaion.LifetimeStatus & 0x7FFF);

                // With a caution of 10, a used value of 95 leaves 5 and sets the warning, 100 or
                // more sets the limit, and 50 leaves 50 and changes neither flag, so both keep
                // their earlier values.
                if (tempLifeTime >= 100)
                {
                    // 利用限界(上限)に達している
                    this.IsOverLifeTimeLimit = true;
                    this.IsOverLifeTimeWarning = false;
                }
                else if ((100 - tempLifeTime) <= CautionValue)
                {
                    // 利用限界(警報)に達している
                    this.IsOverLifeTimeLimit = false;
                    this.IsOverLifeTimeWarning = true;
                }

                // This is set whenever the top bit is on, whichever of the branches above ran.
                this.IsSupportedLifeTime = true;
            }
            else
            {
                this.IsSupportedLifeTime = false;
            }

        }
        #endregion

        #region SetFileIndex
        public bool SetFileIndex(ref UInt16 index)
        {
            if (!this.IsOpened)
            {
                return false;
            }

            // Looks up the file index by the extended serial number read during OpenSxSDrive. The
            // index is written through ref, and the library's result is returned.
            return DataManagement.DataManagementLib.SearchEx(this.SystemInformaion.SerialNumberEx, ref index);
        }
        #endregion

        #region CreateUpdateMediaInfo

        /// <summary>
        /// Starts from the stored record at this index and refreshes it with the current card data.
        /// It returns null when the drive has not been opened.
        /// </summary>
        public DataManagement.MediaInfo CreateUpdateMediaInfo(UInt16 index)
        {
            if (!this.IsOpened)
            {
                SxSDebugLog.WriteLine(this.ToString() + "UPD] Not init.");
                return null;
            }

            // The result of Read is not checked, so if nothing is read the new empty MediaInfo is
            // updated further.
            DataManagement.MediaInfo mediaInfo = new DataManagement.MediaInfo();

            // とりあえずファイルから読み込む
            DataManagement.DataManagementLib.Read(index, ref mediaInfo);

            // PublicInformationのリストと差異がないかを比較、新規情報があれば更新
            MediaIdentify identifyer = new MediaIdentify(this.SystemInformaion, this.VenderSpec);

            #region Update媒体系

            // Identity and spec fields are rebuilt only when the stored series is the no-support
            // text, so a card that was recognised earlier keeps its recorded identity.
            if (mediaInfo.Data.Series == STR_NO_SUPPORT)
            {
                // Each identified value replaces the stored one only if it is non-empty; otherwise
                // the no-support text is written again.
                mediaInfo.Data.Series = (identifyer.GetMediaType() != string.Empty) ? identifyer.GetMediaType() : STR_NO_SUPPORT;
                mediaInfo.Data.ModelName = (identifyer.GetMediaModel() != string.Empty) ? identifyer.GetMediaModel() : STR_NO_SUPPORT;
                mediaInfo.Data.Capacity = (identifyer.GetMediaCapacity() != string.Empty) ? identifyer.GetMediaCapacity() : STR_NO_SUPPORT;
                mediaInfo.Spec.FirmwareVersion = this.VenderSpec.FirmwareVersion;

                // MakerInfo is copied only when the card reports support for it; otherwise the
                // record keeps whatever it already held.
                if (VenderSpec.MakerInfoSupport)
                {
                    mediaInfo.Spec.MakerInfo = this.VenderSpec.FlashMakerCode;
                }

                mediaInfo.Spec.CellInfo = this.VenderSpec.CellInfo;
                mediaInfo.Spec.ProcessInfo = (uint)this.VenderSpec.ProcessInfo;
                mediaInfo.Spec.DeviceID = (uint)this.VenderSpec.DeviceID;
                mediaInfo.Spec.SubsystemID = (uint)this.VenderSpec.SubsystemID;
            }

            // The timestamp, lifetime text and raw lifetime values are refreshed on every update,
            // whichever branch ran above.
            mediaInfo.Data.LastUpdated = DateTime.Now.ToString("yy/MM/dd HH:mm", System.Globalization.CultureInfo.InvariantCulture);
            mediaInfo.Data.LastUpdatedDetail = DateTime.Now.ToBinary();
            // CreateRewritingLifeTime produces the display text from SystemInformaion and
            // SxSRegister, so OpenSxSDrive must have filled them.
            mediaInfo.Data.LifetimeStatus = this.CreateRewritingLifeTime();
            mediaInfo.Info.AlternativeRate = this.SystemInformaion.AlternativeRate;
            mediaInfo.Info.LifetimeStatus = this.SystemInformaion.LifetimeStatus;
            mediaInfo.Spec.LifetimeInformation = (uint)this.VenderSpec.LifetimeInformation;
            #endregion
            return mediaInfo;
        }
        #endregion

        #region Update
        /// <summary>
        /// Writes the record through DataManagementLib at this index. It returns false without
        /// writing if the drive was not opened.
        /// </summary>
        public bool Update(UInt16 index, DataManagement.MediaInfo mediaInfo)
        {
            if (!this.IsOpened)
            {
                SxSDebugLog.WriteLine(this.ToString() + "UPD] Not init.");
                return false;
            }

            return DataManagement.DataManagementLib.Update(index, mediaInfo);
        }
        #endregion

        #region CreateNewRegistMediaInfo

        /// <summary>
        /// Builds a complete record for a card that has no stored entry. Name and comment start
        /// empty, and the registration and last-updated times are both set to now.
        /// </summary>
        public DataManagement.MediaInfo CreateNewRegistMediaInfo()
        {
            if (!this.IsOpened)
            {
                SxSDebugLog.WriteLine(this.ToString() + "Create new resist] Not init.");
                return null;
            }

            // Identifies the series, model and capacity from the card data; any that come back
            // empty are shown with the no-support text.
            MediaIdentify mediaCalss = new MediaIdentify(this.SystemInformaion, this.VenderSpec);
            DataManagement.MediaInfo MediaInfo = new DataManagement.MediaInfo();

            #region Data
            MediaInfo.Data.Name = string.Empty;
            MediaInfo.Data.Comment = string.Empty;

            // seiries
            MediaInfo.Data.Series = (mediaCalss.GetMediaType() != string.Empty) ? mediaCalss.GetMediaType() : STR_NO_SUPPORT;
            MediaInfo.Data.ModelName = (mediaCalss.GetMediaModel() != string.Empty) ? mediaCalss.GetMediaModel() : STR_NO_SUPPORT;
            MediaInfo.Data.Capacity = (mediaCalss.GetMediaCapacity() != string.Empty) ? mediaCalss.GetMediaCapacity() : STR_NO_SUPPORT;
            MediaInfo.Data.LifetimeStatus = this.CreateRewritingLifeTime();
            // Two-digit year, invariant culture, for display; the Detail fields keep the full
            // value through ToBinary.
            MediaInfo.Data.LastUpdated = DateTime.Now.ToString("yy/MM/dd HH:mm", System.Globalization.CultureInfo.InvariantCulture);
            MediaInfo.Data.LastUpdatedDetail = DateTime.Now.ToBinary();
            MediaInfo.Data.RegisteredDate = DateTime.Now.ToString("yy/MM/dd HH:mm", System.Globalization.CultureInfo.InvariantCulture);
            MediaInfo.Data.RegisteredDateDetail = DateTime.Now.ToBinary();
            #endregion
            #region Info
            // Info holds the raw card data; the readable text built from it goes into Data above.
            MediaInfo.Info.SerialNumber = this.SystemInformaion.SerialNumber;
            MediaInfo.Info.AssemblyDate = this.CreateAssemblyDate();
            MediaInfo.Info.ModelName = this.CreateModelName();
            MediaInfo.Info.AlternativeRate = this.SystemInformaion.AlternativeRate;
            MediaInfo.Info.LifetimeStatus = this.SystemInformaion.LifetimeStatus;
            #endregion
            #region Spec
            MediaInfo.Spec.FirmwareVersion = this.VenderSpec.FirmwareVersion;

            // As in CreateUpdateMediaInfo, MakerInfo is set only when the card reports support for
            // it.
            if (VenderSpec.MakerInfoSupport)
            {
                MediaInfo.Spec.MakerInfo = this.VenderSpec.FlashMakerCode;
            }

            MediaInfo.Spec.CellInfo = this.VenderSpec.CellInfo;
            MediaInfo.Spec.ProcessInfo = (uint)this.VenderSpec.ProcessInfo;
            MediaInfo.Spec.DeviceID = (uint)this.VenderSpec.DeviceID;
            MediaInfo.Spec.SubsystemID = (uint)this.VenderSpec.SubsystemID;
            MediaInfo.Spec.LifetimeInformation = (uint)this.VenderSpec.LifetimeInformation;
            #endregion

            return MediaInfo;

        }
        #endregion
        #region CreateRewritingDiskLife 
        /// <summary>
        /// 現在の残フリー量から、利用限界比率をかんがえ、パーセントを作る
        /// </summary>
        /// <returns>残りメモリカード量を%変換した文字列</returns>
        private string CreateRewritingLifeTime()
        {
            // Combines the raw lifetime status, the alternative rate and the expire bit of the
            // status register into one display string.
            return SxSMediaStatusLib.GetMediaStatus(this.SystemInformaion.LifetimeStatus,
                                                    this.SystemInformaion.AlternativeRate,
                                                    this.SxSRegister.StatusReg.ExpireBit);
        }
        #endregion

        #region CreateModelName

        /// <summary>
        /// モデルネームを作成する
        /// </summary>
        private string CreateModelName()
        {
            // Joins the four name byte arrays as ASCII; bytes above 127 become '?'. If conversion
            // throws, for example on a null array, the error is logged and an empty string is
            // returned.
            StringBuilder sb = new StringBuilder();

            try
            {
                sb.Append(Encoding.ASCII.GetString(SystemInformaion.VenderName));
                sb.Append(Encoding.ASCII.GetString(SystemInformaion.DeviceName));
                sb.Append(Encoding.ASCII.GetString(SystemInformaion.SubDeviceName));
                sb.Append(Encoding.ASCII.GetString(SystemInformaion.ModelNameReserved));

                return sb.ToString();
            }
            catch (Exception ex)
            {
                SxSDebugLog.WriteLine(this.ToString() + "] Fail to create ModelName");
                SxSDebugLog.WriteLine(ex.ToString());
                return string.Empty;
            }
        }
        #endregion

        #region CreateAssemblyDate
        /// <summary>
        /// Writes the first twelve bytes as two-digit uppercase hex with no separators, for example
        /// 0x0A becomes "0A", giving 24 characters. An array shorter than twelve bytes throws
        /// IndexOutOfRangeException.
        /// </summary>
        private string CreateAssemblyDate()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(SystemInformaion.AssemblyDate[0].ToString("X2"));
            sb.Append(SystemInformaion.AssemblyDate[1].ToString("X2"));
            sb.Append(SystemInformaion.AssemblyDate[2].ToString("X2"));
            sb.Append(SystemInformaion.AssemblyDate[3].ToString("X2"));
            sb.Append(SystemInformaion.AssemblyDate[4].ToString("X2"));
            sb.Append(SystemInformaion.AssemblyDate[5].ToString("X2"));
            sb.Append(SystemInformaion.AssemblyDate[6].ToString("X2"));
            sb.Append(SystemInformaion.AssemblyDate[7].ToString("X2"));
            sb.Append(SystemInformaion.AssemblyDate[8].ToString("X2"));
            sb.Append(SystemInformaion.AssemblyDate[9].ToString("X2"));
            sb.Append(SystemInformaion.AssemblyDate[10].ToString("X2"));
            sb.Append(SystemInformaion.AssemblyDate[11].ToString("X2"));

            return sb.ToString();
        }
        #endregion

        #region Dispose
        /// <summary>
        /// The disposing flag lets only the first call clear the fields; later calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if (!this.disposing)
            {
                this.Dispose(this.disposing);
            }
        }

        /// <summary>
        /// Sets SystemInformaion, VenderSpec and AccessLibInstance to null; SxSRegister is left in
        /// place.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.disposing)
            {
                this.SystemInformaion = null;
                this.VenderSpec = null;
                this.AccessLibInstance = null;
                this.disposing = true;
            }
        }
        #endregion

        #region フラグ
        /// <summary>
        /// Shared by all instances in the process; OpenSxSDrive uses it as the object of its lock
        /// statement.
        /// </summary>
        private static Mutex singleLock = new Mutex(true, "Sony.MemoryCardManagementUtility.SxS.Main.SxSDataManagement");
        /// <summary>
        /// データアクセスの開始可否の判断に使用するフラグ。
        /// trueならアクセスする前に初期化必要、falseならそのままアクセスして問題なし
        /// </summary>
        private bool IsOpened;

        /// <summary>
        /// Disposeを複数回読んだときのチェックフラグ
        /// </summary>
        private bool disposing;
        #endregion

        #endregion
    }
}
