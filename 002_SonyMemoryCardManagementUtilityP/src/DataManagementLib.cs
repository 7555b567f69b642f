/*
 * Stores up to 1024 media records in two files: a position file holding a version line, a hex list
 * mapping each list position to a row slot and a hex list of per-slot usage flags, and a UTF-32
 * media file of a fixed header, a common-field line and 1024 fixed-width rows. Initialise repairs
 * or recreates the files, runs the update engine, loads the position lists, opens the media stream
 * and builds serial and name lists in register order. The record calls share one lock, and adds
 * and deletes rewrite the position file. DatabaseUpdate, under a named mutex, migrates older row
 * formats with backup and rollback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Threading;
using System.IO;
using Sony.MemoryCardManagementUtility.Common;

namespace Sony.MemoryCardManagementUtility.PSZ.DataManagement
{
    /// <summary>
    /// Database Read/Write Library
    /// </summary>
    public static class DataManagementLib
    {
        #region Constants

        /// <summary>
        /// File names are joined onto DataFilesRootDir by the four FullPath properties; the .bk
        /// names are the copies DataFileBackupPSZ makes and DataFileRecoverPSZ restores.
        /// </summary>
        private class FileName
        {
            public const string PositionFile = "PSZ_Position.csv"; //Position定義ファイル
            public const string PositionFileBk = "PSZ_Position.csv.bk"; //Position定義ファイル
            public const string MediaInformationFile = "PSZ_MediaInformation.csv"; //Media Information ファイル
            public const string MediaInformationFileBk = "PSZ_MediaInformation.csv.bk"; //Media Information ファイル
        }

        /// <summary>
        /// Database Update Task Size
        /// </summary>
        public static long DatabseUpdateTaskSize
        {
            // Fixed at 5. A DatabaseUpdate run that is not cancelled and reaches step 3 or the
            // no-update branch calls the progress callback exactly five times: once before the
            // engine, twice inside it after the status and version checks, and twice more, either
            // before step 2 and step 3 or back to back when no update is needed.
            get
            {
                //Retrun Database Update Size
                return (long)5;//Task Size
            }
        }

        /// <summary>
        /// All Information File Version
        /// </summary>
        public const int PositionFileVersionV4_0_0 = 2;
        /// <summary>
        /// Written as the first line of every new position file and as the padded header of a new
        /// media file. CheckFileVersionAll treats both files at 3 or more as needing no update.
        /// Version 2 files are read in the current row format but are still migrated.
        /// </summary>
        public const int PositionFileVersion = 3;

        //Position.csvでここの値より少ないサイズの場合はデータファイルを再作成
        public const int PositionFileMinimumFileSize = 3; 

        /// <summary>
        /// Media Max Number
        /// </summary>
        public const UInt32 MediaMax = 1024;

        /// <summary>
        /// Number of Media
        /// </summary>
        public static UInt32 NumberOfMedia = 0;

        /// <summary>
        /// Usage flags are kept per row slot in UsedList and written as hex on the position file's
        /// third line. ReadPositionFile treats any value without the MediaInformation bit (1) as
        /// free, so a stored 2 on its own reads back as 0.
        /// </summary>
        private const Byte UsedStatusNon              = 0; //0000_0000
        private const Byte UsedMediaInformation     = 1; //0000_0001
        private const Byte UsedLifetimeInformation    = 2; //0000_0010

        #endregion

        #region Structs

        /// <summary>
        /// Pair of serial strings for one stored medium. SearchEx accepts a match in either order,
        /// so (A,B) and (B,A) find the same entry.
        /// </summary>
        public struct SerialNumberStructEx
        {
            public string Serial_1;
            public string Serial_2;
            public SerialNumberStructEx(string Serial_1, string Serial_2)
            {
                this.Serial_1 = Serial_1;
                this.Serial_2 = Serial_2;
            }
        }

        /// <summary>
        /// データファイル更新モード
        /// </summary>
        public enum FileUpdateModePSZ : int
        {
            /// <summary>
            /// Check in FileUpdateInformationPSZ only returns Unnecessity, Necessity1, Necessity3
            /// or Necessity4_0_0. Unknown is only its starting value, and Necessity2 is never
            /// returned.
            /// </summary>
            Unnecessity = 0,
            Necessity1 = 1,
            Necessity2 = 2,
            Necessity3 = 3,
            Necessity4_0_0 = 4,
            Unknown = 5,
        }

        /// <summary>
        /// データファイル更新情報
        /// </summary>
        public class FileUpdateInformationPSZ
        {
            /// <summary>
            /// 更新モード
            /// </summary>
            public FileUpdateModePSZ Mode
            {
                // Recomputed from the two version properties on every read, so setting the
                // versions after construction changes the mode.
                get { return Check(); }
            }

            /// <summary>
            /// Position定義ファイルのバージョン
            /// </summary>
            public int PositionFileVersion { get; set; }

            /// <summary>
            /// Media Information ファイルのバージョン
            /// </summary>
            public int MediaInfoFileVersion { get; set; }

            /// <summary>
            /// Media Information ファイルのサイズ(Header + Common Field + 全Row)
            /// </summary>
            public int MediaInfoFileSize
            {
                // Expected media file length is the 140-byte header plus the 428-byte common field
                // plus 1024 rows. Versions 2 and 3 use 5628-byte rows, giving 568 + 5,763,072 =
                // 5,763,640 bytes. Any other version, including 0 and 1, uses 4064-byte rows,
                // giving 4,162,104. DataFileSizeCheckPSZ recreates both files when the real length
                // differs.
                get
                {
                    if ((MediaInfoFileVersion == 3) || (MediaInfoFileVersion == 2))
                    {
                        // 5628 bytes is 1407 UTF-32 code units per row; the older 4064-byte row is
                        // 1016 code units.
                        return 140 + 428 + (1024 * 5628);
                    }
                    //V3形式
                    return 140 + 428 + (1024 * 4064);
                }
            }

            /// <summary>
            /// These three sizes are constant zero.
            /// </summary>
            public int LifetimeInfoFileSize
            {
                get { return 0; }
            }

            public int ArchiveInfoFileSize
            {
                get { return 0; }
            }

            public static int LifetimeInfoMaxDataSize
            {
                get { return 0; }
            }

            /// <summary>
            /// コンストラクタ
            /// </summary>
            public FileUpdateInformationPSZ()
            {
                // A zero version means it could not be read. If CheckFileVersionAll cannot read
                // either file, both stay 0 and Mode becomes Necessity1.
                PositionFileVersion = 0;
                MediaInfoFileVersion = 0;
            }

            /// <summary>
            /// バージョンから更新モードを判定
            /// </summary>
            private FileUpdateModePSZ Check()
            {
                FileUpdateModePSZ Result = FileUpdateModePSZ.Unknown;

                // Checks run from worst to best: a 0 in either version gives Necessity1, either
                // below 2 gives Necessity3, either below 3 gives Necessity4_0_0, and otherwise
                // Unnecessity. The lower of the two decides: position 3 with media 2 gives
                // Necessity4_0_0, and position 1 with media 3 gives Necessity3.
                if ((PositionFileVersion == 0) || (MediaInfoFileVersion == 0))
                {
                    //バージョン取得できず
                    Result = FileUpdateModePSZ.Necessity1;
                }
                else if ((PositionFileVersion < 2) || (MediaInfoFileVersion < 2))
                {
                    Result = FileUpdateModePSZ.Necessity3;
                }
                else if ((PositionFileVersion < 3) || (MediaInfoFileVersion < 3))
                {
                    Result = FileUpdateModePSZ.Necessity4_0_0;
                }
                else
                {
                    Result = FileUpdateModePSZ.Unnecessity;
                }

                return Result;
            }
        }

        #endregion

        #region Variables

        /// <summary>
        /// Monitor lock taken by every record operation. C# locks are re-entrant for the same
        /// thread, which lets WriteCommonField call ReadCommonField and MakeExportFileData call
        /// Read while already holding it. It does not coordinate separate processes; DatabaseUpdate
        /// takes DataMutex for that.
        /// </summary>
        private static object lockObj = new object();
        /// <summary>
        /// SerialNumberListEx and NameList hold one entry per stored medium in list-position order,
        /// so entry i belongs to row slot RegisterList[i]. MakeMediaInfoListEx rebuilds them,
        /// AddPosition appends to them and DeleteMediaInfo removes from them.
        /// </summary>
        private static List<SerialNumberStructEx> SerialNumberListEx = null;
        /// <summary>
        /// Holds one entry per value on the position file's second line, which is 1024 entries for
        /// a file made by CrearePositionFile. Entry i is the row slot of the i-th medium. Entries
        /// at or past NumberOfMedia are filler, and DeleteMediaInfo appends a 0 to keep the length.
        /// </summary>
        private static List<UInt16> RegisterList = null; //登録リスト
        /// <summary>
        /// Indexed by row slot, not by list position. A nonzero value means the slot holds a
        /// record.
        /// </summary>
        private static List<Byte> UsedList = null; //使用状況リスト
        private static List<string> NameList = null; //Name検索用リスト
        /// <summary>
        /// Set only from Initialise's result and cleared by Finalise. Every record operation leaves
        /// the files alone while it is false.
        /// </summary>
        private static bool IsInitialized = false; //初期化済みかどうか
        /// <summary>
        /// Lowest free row slot, used by Add as the row to write. It keeps its old value when no
        /// slot is free.
        /// </summary>
        private static UInt16 NextIndex = 0; //次使用可能Index
        /// <summary>
        /// Only live inside WritePositionFile, which closes and nulls it in its finally block.
        /// Finalise and FileIODisposer still close it if it is set.
        /// </summary>
        private static StreamWriter PositionFileSW = null; //Position定義ファイル
        /// <summary>
        /// The single read/write stream that all row and common-field I/O goes through. FileIOSetup
        /// opens it, and FileIODisposer or Finalise disposes it, so every seek-based method needs
        /// FileIOSetup to have run first.
        /// </summary>
        private static FileStream MediaInformationFS = null; //Media Information ファイル
        /// <summary>
        /// Empty until Initialise fills it. Path.Combine with an empty first part returns the file
        /// name alone, so until then the paths resolve against the current directory.
        /// </summary>
        private static String DataFilesRootDir = ""; //ファイルルートディレクトリ
        /// <summary>
        /// DatabaseUpdate stores the callbacks here and the cancel and progress helpers read them.
        /// Until DatabaseUpdate first stores callbacks the delegates are null, so nothing is
        /// cancelled or reported during Initialise.
        /// </summary>
        private static DatabaseUpdateInformaionPSZ DBUpInfo; //データベース更新情報

        #endregion
        #region Mutex

        #region Constant
        /// <summary>
        /// A named mutex is shared by every process that opens the same name, so this serialises
        /// DatabaseUpdate across running instances, not just across threads.
        /// </summary>
        private const string MutexName =  "Sony.MemoryCardManagementUtility.PSZ.DataManagement.DataManagementLib.Mutex";
        #endregion
        #region Variable
        private static Mutex DataMutex = null;
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        static DataManagementLib()
        {
            // Created without initial ownership; a thread owns it only after MutexLock succeeds.
            DataMutex = new Mutex(false, DataManagementLib.MutexName);
        }

        /// <summary>
        /// Mutexを取得する
        /// </summary>
        public static bool MutexLock()
        {
            bool Ret = false;
            try
            {
                // Waits at most 30 seconds. A timeout returns false, and any exception from the
                // wait, including an abandoned mutex, is swallowed and also reported as false.
                Ret = DataMutex.WaitOne(30000);
            }
            catch
            {
                // do nothing
            }
            return Ret;
        }

        /// <summary>
        /// Mutexを解放する
        /// </summary>
        public static bool ReleaseMutex()
        {
            bool Ret = false;
            try
            {
                // Throws when the calling thread does not own the mutex; that case becomes a false
                // result instead of an exception.
                DataMutex.ReleaseMutex();
                Ret = true;
            }
            catch
            {
                // do nothing
            }
            return Ret;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// データベース初期化
        /// 過去バージョンからバージョンアップ時
        /// 1.初期化時はRecoveryFile()内にてデータファイルの存在チェックしています。
        ///   存在しない場合は、新規にデータファイルを作成する処理を入れています。
        /// 2.バージョンアップ対応の処理について
        /// 　a.無条件にデータファイルのサイズをチェックし、実際のファイルサイズが定義と異なる場合は
        ///     　データファイルを新規作成しています。
        /// </summary>
        public static bool Initialise(ref bool Update, bool Reset = false)
        {
            bool Result = true;
            try
            {
                //Data Files Root Directory
                DataFilesRootDir = ApplicationDataPath.GetPath();

                // Fresh lists replace any left from an earlier call. ReadPositionFile and
                // MakeMediaInfoListEx fill them below.
                RegisterList = new List<UInt16>();
                UsedList = new List<Byte>();
                SerialNumberListEx = new List<SerialNumberStructEx>();
                NameList = new List<string>();

                //データファイルがない場合を想定した処理を追加
                if (Reset == true)
                {
                    //強制ファイル作成
                    Result = ForceCreateFile();
                }
                else
                {
                    //通常の処理
                    Result = RecoveryFile();
                }
                // The engine is called with Update false, so it only inspects the stored status
                // and the file versions and never migrates. On return, Update is true when a
                // roll-back was flagged: the stored UpdateStatus was set, or either file is below
                // version 3.
                if (Result == true)
                {   
                    //Update Check & Update Start
                    Update = false;
                    Result = DatabaseUpdateEnginePSZ(ref Update);
                }
                if (Result == true)
                {
                    // Called with its default Skip, so the version line is not checked here. It
                    // loads RegisterList, UsedList, NumberOfMedia and NextIndex.
                    Result = ReadPositionFile();
                    if (Result == true)
                    {
                        Result = FileIOSetup();
                        // The serial and name lists are only built when nothing is pending. When
                        // Update comes back true they stay empty, so Search and SearchEx report no
                        // match until DatabaseUpdate rebuilds them.
                        if ((Result == true) && (Update == false)) //アップデート失敗などでバックアップファイルをコピーした場合は改めてMediaInfoListExを読み込み直す
                        {
                            //Media Information List Make Ex
                            Result = MakeMediaInfoListEx();
                        }
                        else
                        {
                            //----
                        }
                    }
                    else
                    {
                        Result = false;
                    }
                }
                else
                {
                    Result = false;
                }
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                Result = false;
            }
            // IsInitialized mirrors the overall result, so a failure anywhere above leaves every
            // record operation disabled.
            IsInitialized = Result;
            return Result;
        }

        /// <summary>
        /// データベース終了処理
        /// </summary>
        public static bool Finalise()
        {
            //初期化済みフラグをfalseにする
            IsInitialized = false;

            //終了処理
            Boolean Result = true;
            try
            {
                // The streams are closed but the fields keep their references. A later Initialise
                // opens a new stream through FileIOSetup.
                if (PositionFileSW != null)
                {
                    PositionFileSW.Close();
                }
                if (MediaInformationFS != null)
                {
                    MediaInformationFS.Dispose();
                }
            }
            catch (Exception e)
            {
                Result = false;
                SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
            }
            return Result;
        }

        /// <summary>
        /// Add Media Information
        /// </summary>
        /// <param name="Info">Media Informaion</param>
        public static bool Add(PSZ.DataManagement.DiskInformation Info)
        {
            lock (lockObj)
            {
                //Retrun Flag
                Boolean Result = false;

                //Initialized & RecoveryOk
                if (IsInitialized == true)
                {
                    //Number of Media < Media Max
                    try
                    {
                        // Add fills row slot NextIndex first and only then records it in the
                        // position lists. The check against MediaMax (1024) keeps a full store
                        // from writing over the slot NextIndex still points at, because
                        // SetNextIndex leaves it unchanged when no slot is free.
                        if (NumberOfMedia < MediaMax)//(ADD専用) NumberOfMedia Up ビット処理でもない限り MediaMax以下のはず
                        {
                            //Get Next Register Index
                            if (NumberOfMedia >= 0)
                            {
                                //Write Media Information File
                                Result = WriteMediaInformationFile(NextIndex, Info);
                                // AddPosition runs only after the row write reports success. A
                                // WritePositionFile that fails three times throws, and the catch
                                // below turns that into false.
                                if (Result == true)
                                {
                                    //Add Position
                                    Result = AddPosition(Info);
                                }
                                else
                                {
                                    //----
                                }
                            }
                            else
                            {
                                //----
                            }
                        }
                        else
                        {
                            //----
                        }
                    }
                    catch (Exception e)
                    {
                        Result = false;
                        SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                    }
                }
                else
                {
                    //----
                }

                //Return Result
                return Result;
            }
        }

        /// <summary>
        /// Update Media Information
        /// </summary>
        /// <param name="Index">Update Index</param>
        /// <param name="Info">Media Information</param>
        public static bool Update(UInt16 Index, PSZ.DataManagement.DiskInformation Info)
        {
            // 0xFFFF is the no-match index that Search and SearchEx return, so it is rejected up
            // front together with a null record.
            if (Index == 0xffff || Info == null)
            {
                return false;
            }

            lock (lockObj)
            {
                //Retrun Flag
                Boolean Result = false;

                //Initialized & RecoveryOk
                if (IsInitialized == true)
                {
                    //Register Index
                    int RegisterIndex = Index;

                    // Index is a list position, and RegisterList maps it to the row slot actually
                    // rewritten. For example, Index 1 with RegisterList [5,2,...] rewrites row
                    // slot 2. An Index outside RegisterList throws and is reported as false.
                    try
                    {
                        //Get Register Index
                        RegisterIndex = RegisterList[Index];
                        if (RegisterIndex != -1)
                        {
                            //Make Update Data
                            PSZ.DataManagement.DiskInformation NewData = null;
                            // MakeUpdateData reads the stored row for that slot and merges Info
                            // into it. The merged record, not Info itself, is what gets written
                            // back.
                            Result = MakeUpdateData(RegisterIndex, Info, ref NewData);
                            if (Result == true)
                            {
                                //Write Media Information File
                                Result = WriteMediaInformationFile(RegisterIndex, NewData);
                                if (Result == true)
                                {
                                    //Update SerialNumberListEx
                                    PSZ.DataManagement.DataManagementLib.SerialNumberStructEx SN;
                                    // The cached serial pair comes from the merged record, while
                                    // the cached name comes from the passed Info. The position
                                    // file is not rewritten because the slot mapping does not
                                    // change.
                                    SN = new PSZ.DataManagement.DataManagementLib.SerialNumberStructEx();
                                    SN.Serial_1 = NewData.Info.SerialNumberEx_1;
                                    SN.Serial_2 = NewData.Info.SerialNumberEx_2;
                                    SerialNumberListEx[Index] = SN;
                                    NameList[Index] = Info.Data.Name;
                                }
                                else
                                {
                                    //----
                                }
                            }
                            else
                            {
                                //----
                            }
                        }
                        else
                        {
                            //----
                        }
                    }
                    catch (Exception e)
                    {
                        Result = false;
                        SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                    }
                }
                else
                {
                    //----
                }

                //Return Result
                return Result;
            }
        }

        /// <summary>
        /// Delete Media Information
        /// </summary>
        /// <param name="Index">Delete Index</param>
        public static bool Delete(Int32 Index)
        {
            lock (lockObj)
            {
                //Retrun Flag
                Boolean Result = true;

                //Initialized & RecoveryOk
                if (IsInitialized == true)
                {
                    // Index is a list position as returned by Search or SearchEx. An out-of-range
                    // index throws inside DeleteMediaInfo and is reported as false.
                    try
                    {
                        //Execute Delete
                        Result = DeleteMediaInfo(Index);
                    }
                    catch (Exception e)
                    {
                        Result = false;
                        SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                    }
                }
                else
                {
                    //----
                }

                //Return Result
                return Result;
            }
        }

        /// <summary>
        /// Search Media
        /// </summary>
        /// <param name="Name">Name</param>
        /// <param name="Index">Index</param>
        public static bool Search(String Name, ref UInt16 Index)
        {
            lock (lockObj)
            {
                //Retrun Flag
                Boolean Result = false;

                //Initialized & RecoveryOk
                if (IsInitialized == true)
                {
                    //Search Index
                    int SearchIndex = 0;

                    try
                    {
                        //Serach Index
                        SearchIndex = NameList.IndexOf(Name);
                        // List.IndexOf uses string equality and returns -1 when the name is
                        // absent. The unchecked cast turns -1 into 0xFFFF, the same no-match value
                        // SearchEx sets, and Result is still true. With duplicate names, the first
                        // in list order wins.
                        Index = (UInt16)SearchIndex;

                        //Search OK
                        Result = true;
                    }
                    catch (Exception e)
                    {
                        Result = false;
                        SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                    }
                }
                else
                {
                    //----
                }

                //Return Result
                return Result;
            }
        }

        /// <summary>
        /// Search_Ex Media
        /// </summary>
        /// <param name="SerialNumberStruct">Serial Numbers</param>
        /// <param name="Index">Index</param>
        /// <param name="IgnoreFWVersion">Ignore FW Version</param>
        public static bool SearchEx(SerialNumberStructEx SerialNumberStruct, ref UInt16 Index, bool IgnoreFWVersion = false)
        {
            // The requested serials are written to the debug log before the lock is taken. Each
            // candidate pair is logged again inside the IgnoreFWVersion loop.
            string Info = "[Ver4.3][PSZ Upgrade Bug] SerialNumberStruct.Serial_1 = " + SerialNumberStruct.Serial_1;
            SxSDebugLog.WriteLine(Info, Info);
            Info = "[Ver4.3][PSZ Upgrade Bug] SerialNumberStruct.Serial_2 = " + SerialNumberStruct.Serial_2;
            SxSDebugLog.WriteLine(Info, Info);

            int SearchIndex = -1;
            lock (lockObj)
            {
                //Retrun Flag
                Boolean Result = false;

                //Initialized
                if (IsInitialized == true)
                {
                    try
                    {
                        // SearchIndex starts at -1 and is incremented before the break test, so
                        // after a match it equals the matching entry's list position. A match on
                        // the third entry leaves it at 2.
                        SearchIndex = -1;
                        Boolean Match = false;
                        // Both branches test the same four cases in the same order; only the
                        // comparison differs. In the default branch plain string equality is used,
                        // so a request ("A","") matches any stored pair with A on either side, and
                        // ("A","B") matches stored ("A","B") or ("B","A").
                        if (IgnoreFWVersion == true)
                        {
                            // With IgnoreFWVersion the cases compare through
                            // CompareSerialNumberStructIgnoreFWVersion, so serials of 28
                            // characters or fewer never count as equal in this loop, even when
                            // identical.
                            foreach (SerialNumberStructEx obj in SerialNumberListEx)
                            {
                                Info = "[Ver4.3][PSZ Upgrade Bug] obj.Serial_1 = " + obj.Serial_1;
                                SxSDebugLog.WriteLine(Info, Info);
                                Info = "[Ver4.3][PSZ Upgrade Bug] obj.Serial_2 = " + obj.Serial_2;
                                SxSDebugLog.WriteLine(Info, Info);

                                // FWVersionに関係なく同じSerialが存在していたら一致とみなす
                                if (CompareSerialNumberStructIgnoreFWVersion(SerialNumberStruct.Serial_1, obj.Serial_1) == true && SerialNumberStruct.Serial_2 == string.Empty)
                                {
                                    Match = true;
                                }
                                else if (CompareSerialNumberStructIgnoreFWVersion(SerialNumberStruct.Serial_1, obj.Serial_2) == true && SerialNumberStruct.Serial_2 == string.Empty)
                                {
                                    Match = true;
                                }
                                else if (CompareSerialNumberStructIgnoreFWVersion(SerialNumberStruct.Serial_1, obj.Serial_1) == true && CompareSerialNumberStructIgnoreFWVersion(SerialNumberStruct.Serial_2, obj.Serial_2) == true)
                                {
                                    Match = true; //同順Match
                                }
                                else if (CompareSerialNumberStructIgnoreFWVersion(SerialNumberStruct.Serial_1, obj.Serial_2) == true && CompareSerialNumberStructIgnoreFWVersion(SerialNumberStruct.Serial_2, obj.Serial_1) == true)
                                {
                                    Match = true; //逆順Match
                                }
                                else
                                {
                                    //DO Nothing
                                }

                                SearchIndex++;
                                if (Match == true)
                                {
                                    break;
                                }
                            }
                        }
                        else
                        {
                            //Serach Index
                            foreach (SerialNumberStructEx obj in SerialNumberListEx)
                            {
                                // APPDATAのSERIAL（１個目同士,空同士で比較）
                                if ((SerialNumberStruct.Serial_1 == obj.Serial_1) && (SerialNumberStruct.Serial_2 == string.Empty))
                                {
                                    Match = true; //同順Match
                                }
                                // APPDATAのSERIAL（１個目は逆順で,空空比較）
                                else if ((SerialNumberStruct.Serial_1 == obj.Serial_2) && (SerialNumberStruct.Serial_2 == string.Empty))
                                {
                                    Match = true; //逆順Match
                                }
                                // APPDATAのSERIAL（２つ共）
                                else if ((SerialNumberStruct.Serial_1 == obj.Serial_1) && (SerialNumberStruct.Serial_2 == obj.Serial_2))
                                {
                                    Match = true; //同順Match
                                }
                                else if ((SerialNumberStruct.Serial_1 == obj.Serial_2) && (SerialNumberStruct.Serial_2 == obj.Serial_1))
                                {
                                    Match = true; //逆順Match
                                }
                                else
                                {
                                    //DO Nothing
                                }

                                SearchIndex++;
                                if (Match == true)
                                {
                                    break;
                                }
                            }
                        }

                        // A miss is still a successful search: Result is true and Index is 0xFFFF,
                        // so callers must check Index and not only the return value.
                        if (Match == true)
                        {
                            Index = (UInt16)SearchIndex;
                            Result = true;
                        }
                        else
                        {
                            //一致なし
                            Index = 0xFFFF;
                            Result = true;
                        }
                    }
                    catch (Exception e)
                    {
                        Result = false;
                        SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                    }
                }
                else
                {
                    //----
                }

                //Return Result
                return Result;
            }
        }

        /// <summary>
        /// Both strings must be longer than 28 characters. The eight characters starting at offset
        /// 20 are removed from each before an ordinal equality test. For two 30-character serials
        /// this compares characters 0–19 and 28–29, so serials that differ only in positions 20–27
        /// match.
        /// </summary>
        private static bool CompareSerialNumberStructIgnoreFWVersion(string serial, string orgserial)
        {
            if (!string.IsNullOrEmpty(serial) && serial.Length > 28
                && !string.IsNullOrEmpty(orgserial) && orgserial.Length > 28)
            {
                string a = serial.Remove(20, 8);
                string b = orgserial.Remove(20, 8);
                string Info = "[Ver4.3][PSZ Upgrade Bug] a = " + a;
                SxSDebugLog.WriteLine(Info, Info);
                Info = "[Ver4.3][PSZ Upgrade Bug] b = " + b;
                SxSDebugLog.WriteLine(Info, Info);
                if (a == b)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Read Media Information
        /// </summary>
        /// <param name="MediaInfoList">Media Information List</param>
        public static bool Read(ref PSZ.DataManagement.DiskInformation[] MediaInfoList, FileUpdateInformationPSZ info = null)
        {
            lock (lockObj)
            {
                //Retrun Flag
                Boolean Result = false;

                //Initialized & RecoveryOk
                if (IsInitialized == true)
                {
                    try
                    {
                        //Media Information List New
                        MediaInfoList = new PSZ.DataManagement.DiskInformation[NumberOfMedia];
                        // The array has NumberOfMedia entries in list-position order. Each is
                        // created up front so ReadMediaInformationFile can fill it in place.
                        for (int NewI = 0; NewI < NumberOfMedia; NewI++)
                        {
                            MediaInfoList[NewI] = new PSZ.DataManagement.DiskInformation();
                        }

                        //Read Media Information
                        Result = true;
                        // Element RI comes from row slot RegisterList[RI]. The loop stops at the
                        // first failed row and returns false, leaving later elements as blank
                        // records. info selects the row format: null or Necessity4_0_0 reads
                        // 5628-byte rows, and any other mode reads 4064-byte rows.
                        for (int RI = 0; RI < NumberOfMedia; RI++)
                        {
                            Result = ReadMediaInformationFile(RegisterList[RI], MediaInfoList[RI], info);

                            //Read Media Information Error
                            if (Result == false)
                            {
                                break;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Result = false;
                        SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                    }
                }
                else
                {
                    //----
                }

                //Return Result
                return Result;
            }
        }

        /// <summary>
        /// Read Media Information
        /// </summary>
        /// <param name="Index">Index</param>
        /// <param name="MediaInfo">Media Information</param>
        public static bool Read(UInt16 Index, ref PSZ.DataManagement.DiskInformation MediaInfo)
        {
            lock (lockObj)
            {
                //Retrun Flag
                Boolean Result = false;

                //Initialized & RecoveryOk
                if (IsInitialized == true)
                {
                    // Index is a list position mapped through RegisterList to the row slot.
                    // MediaInfo is replaced by a new object even if the read then fails. Rows are
                    // always read here in the current 5628-byte format.
                    try
                    {
                        //Media Information New
                        MediaInfo = new PSZ.DataManagement.DiskInformation();

                        //Read Media Information
                        Result = ReadMediaInformationFile(RegisterList[Index], MediaInfo);
                    }
                    catch (Exception e)
                    {
                        Result = false;
                        SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                    }
                }
                else
                {
                    //----
                }

                //Return Result
                return Result;
            }
        }

        /// <summary>
        /// Read Common Field
        /// </summary>
        /// <param name="common">Read Common Field Value</param>
        public static bool ReadCommonField(ref CommonField common)
        {
            bool ret = false;

            lock (lockObj)
            {
                if (IsInitialized == true)
                {
                    try
                    {
                        // 420 bytes are 105 UTF-32 code units: the common-field text without its
                        // trailing CR+LF. With the line end, it fills the 428 bytes reserved after
                        // the 140-byte header.
                        const int COMMON_FIELD_SIZE = 420;
                        
                        //find and seek common field area
                        MediaInformationFS.Seek(HeaderByteSize, SeekOrigin.Begin);
                        byte[] buf = new byte[COMMON_FIELD_SIZE];
                        MediaInformationFS.Read(buf, 0, buf.Length);
                        
                        string RowData = Encoding.UTF32.GetString(buf);

                        //newing is not be need,useing like a columns of SQL
                        //we need a instance that has target fields
                        common = new CommonField();

                        common.SetData(RowData);

                        ret = true;
                    }
                    catch (Exception e)
                    {
                        ret = false;
                        SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                    }
                }
                else
                {
                    //do nothing
                }
            }
            return ret;
        }

        /// <summary>
        /// Write Common Field
        /// 
        /// #WARNING#
        ///  Write Common Field is Read-Modify-Write
        /// </summary>
        /// <param name="common">Write Common Field Value</param>
        public static bool WriteCommonField(CommonField common)
        {
            bool ret = false;

            lock (lockObj)
            {
                if (IsInitialized == true)
                {
                    try
                    {   
                        /* Needs Read then Write */
                        CommonField oldCommon = null;
                        // Merge runs only if the read succeeded. The stored values absorb the new
                        // ones, and the merged oldCommon is what gets written. ReadCommonField
                        // takes lockObj again, which the re-entrant lock allows.
                        ret = (ReadCommonField(ref oldCommon)
                                && oldCommon.Merge(common));

                        if (ret == true)
                        {
                            //seek to common field, 
                            MediaInformationFS.Seek(HeaderByteSize, SeekOrigin.Begin);

                            StreamWriter WriteSW = new StreamWriter(MediaInformationFS, Encoding.UTF32) { NewLine = "\r\n" }; // rows end in CR+LF on every platform
                            string rowData = oldCommon.GetData().PadRight(CommonField.LineSize); /* padding spaces for keep to size of row (common field value) = 105 char */ 
                            WriteSW.WriteLine(rowData);
                            // The writer is flushed but not disposed, because disposing a
                            // StreamWriter also closes MediaInformationFS. Since the stream is
                            // positioned past its start, the writer does not emit a byte order
                            // mark in mid-file.
                            WriteSW.Flush();

                            ret = true;
                        }
                    }
                    catch (Exception e)
                    {
                        ret = false;
                        SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                    }
                }
                else
                {
                    //do nothing
                }
            }
            return ret;
        }

        /// <summary>
        /// Callbacks for DatabaseUpdate. IsCancel is polled between steps, and ProgressUpdate is
        /// only called when IsCancel is also set.
        /// </summary>
        public struct DatabaseUpdateInformaionPSZ
        {
            public string NoDataString;
            public _IsCancel IsCancel;
            public _ProgressUpdate ProgressUpdate;
        }

        /// <summary>
        /// Database Update
        /// </summary>
        /// <param name="Info">Database Update Information</param>
        public static bool DatabaseUpdate(DatabaseUpdateInformaionPSZ Info)
        {
            bool ret       = true;
            // Passed by ref to the engine. Going in as true, it makes the engine run preprocessing
            // and migration. Coming back, it holds the engine's roll-back flag, which this method
            // does not look at.
            bool isUpdated = true;//dummy
            string info = "";

            //Stopwatch
            Stopwatch Watch = null;

            bool IsLocked = false;
            try
            {
                // Taken before anything else so two processes never migrate the same files at
                // once. On a 30-second timeout the method returns false at once, and the finally
                // block skips the release because IsLocked is false.
                IsLocked = DataManagementLib.MutexLock();
                if (IsLocked == false)
                {
                    return false;
                }

                Watch = new Stopwatch();
                SxSDebugLog.WriteLine("Database Update Sequence Start", "Database Update Sequence Start");
                Watch.Start();

                // Stored before any check so the cancel and progress helpers used by the engine
                // see these callbacks.
                DBUpInfo = Info;

                /* 前段のアップデートで　インスタンスに保持しているストリームの不整合で不具合が起こるので、一回全部クローズする */
                FileIODisposer();//For the stream data update.

                // The first of the five progress signals counted by DatabseUpdateTaskSize.
                DatabseUpdateProgressUpdatePSZ();//Progress Signal 0

                // A cancel before the engine starts skips it entirely, leaving ret true. The
                // reload below is also skipped because it tests the cancel flag again.
                if (DatabseUpdateIsCancelPSZ == false)
                {
                    ret = DatabaseUpdateEnginePSZ(ref isUpdated);
                }

                if ((ret == true) && (DatabseUpdateIsCancelPSZ == false)) //アップデート失敗などでバックアップファイルをコピーした場合は改めてMediaInfoListExを読み込み直す && DatabseUpdateIsCancel==false
                {
                    // After the engine, all streams are closed, so the position lists are reloaded
                    // and the media stream reopened before any row is read.
                    ret = ReadPositionFile();
                    if (ret == true)
                    {
                        ret = FileIOSetup();
                        if (ret == true)
                        {
                            //Media Information List Make Ex
                            FileUpdateInformationPSZ info1 = CheckFileVersionAll();
                            // The lists are rebuilt only when both files now report version 3 or
                            // higher. If the engine restored an old backup, the versions are still
                            // low and ret becomes false.
                            if (info1.Mode == FileUpdateModePSZ.Unnecessity)
                            {
                                //問題なくアップデートされている場合
                                ret = MakeMediaInfoListEx();
                            }
                            else
                            {
                                //ロールバックされた状態で来ている
                                ret = false;//   DatabaseUpdate(~)に対してイベントハンドラで設定しているのでretは特に見ていない
                            }
                        }
                        else
                        {
                            //----
                        }
                    }
                    else
                    {
                        ret = false;
                    }
                }
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                ret = false;
            }
            finally
            {
                // Logged only when the stopwatch was started, that is, after the mutex was
                // obtained.
                if (Watch != null)
                {
                    try
                    {
                        Watch.Stop();
                        info = (ret == true ? "(OK) - " : "(NG) - ") + Watch.Elapsed.ToString();
                        SxSDebugLog.WriteLine("Database Update Sequence End" + info, "Database Update Sequence End" + info);
                    }
                    catch (Exception)
                    {
                        // do nothing
                    }
                }

                if (IsLocked == true)
                {
                    // Released in finally by the thread that acquired it, so an exception cannot
                    // leave the mutex held.
                    DataManagementLib.ReleaseMutex();
                }
            }
            return (ret);
        }

        /// <summary>
        /// Delete MediaInformation_EX
        /// </summary>
        /// <param name="SerialNumber">Delete Serial Number</param>
        public static bool DeleteEx(String SerialNumber)
        {
            lock (lockObj)
            {
                //Retrun Flag
                Boolean Result = false;

                //Initialized & RecoveryOk
                if (IsInitialized == true)
                {
                    int SearchIndex = 0;

                    try
                    {
                        //Search Serial Info
                        bool ExistsFlag = false;
                        // Finds the first stored pair in which either serial equals SerialNumber
                        // exactly. SearchIndex ends at that entry's list position, which
                        // DeleteMediaInfo removes. No match returns false without touching the
                        // files.
                        SearchIndex = -1;
                        foreach (SerialNumberStructEx obj in SerialNumberListEx)
                        {
                            SearchIndex++;
                            if (obj.Serial_1 == SerialNumber || obj.Serial_2 == SerialNumber)
                            {
                                ExistsFlag = true;
                                break;
                            }
                        }
                        if (ExistsFlag == true)
                        {
                            //Execute Delete
                            Result = DeleteMediaInfo(SearchIndex);
                        }
                        else
                        {
                            //----
                        }
                    }
                    catch (Exception e)
                    {
                        Result = false;
                        SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                    }
                }
                else
                {
                    //----
                }

                //Return Result
                return Result;
            }
        }

        /// <summary>
        /// Data Write for Export to Excel
        /// </summary>
        /// <param name="CSVData">CSV Data</param>
        /// <param name="columns">Columns</param>
        /// <param name="convert">Date Time Converter</param>
        public static bool MakeExportFileData(ref StringBuilder CSVData, IEnumerable<ExportDataColumn> columns, DateTimeBinaryToStringDelegate convert)
        {
            lock (lockObj)
            {
                //Retrun Flag
                bool Result = false;

                //Initialized & RecoveryOk
                if (IsInitialized == true)
                {
                    //Get Device List
                    PSZ.DataManagement.DiskInformation[] MediaInfoList = null;
                    try
                    {
                        // Read takes lockObj again on the same thread, which the re-entrant lock
                        // allows. It returns records in list-position order, which becomes the row
                        // order of the export.
                        Result = DataManagementLib.Read(ref MediaInfoList);
                        if (Result == true)
                        {
                            //Make Head Line
                            Result = false;
                            CSVData = new StringBuilder();
                            string firstLine = MakeExportFirstLine(columns);
                            // A null header means the common field could not be read. Result then
                            // stays false and CSVData holds an empty builder.
                            if (firstLine != null)
                            {
                                CSVData.Append(firstLine);

                                //Make Medium Information Rows
                                for (int MI = 0; MI < MediaInfoList.Length; MI++)
                                {
                                    // Each row ends in CR+LF. An exception while building any row,
                                    // such as the FormatException or ArgumentException thrown by
                                    // MakeExportDataRow, is caught below and returns false with a
                                    // partly filled CSVData.
                                    CSVData.Append(MakeExportDataRow(columns, convert, MediaInfoList[MI], MI));
                                }

                                Result = true;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        Result = false;
                    }
                }
                else
                {
                    //----
                }

                //Return Result
                return Result;
            }
        }

        #endregion

        #region private methods

        
        private static int HeaderByteSize
        {
            // 140 bytes is a 4-byte UTF-32 byte order mark, plus the version padded to 32
            // characters (128 bytes), plus CR+LF (8 bytes).
            get { return 140; }
        }

        /// <summary>
        /// Position File Create
        /// </summary>
        private static bool CrearePositionFile()
        {
            //Retrun Flag
            Boolean Result = true;

            //StreamWriter
            StreamWriter WriteSW = null;

            //Try
            try
            {
                // Overwrites any existing file. A StreamWriter built from only a path writes UTF-8
                // without a byte order mark, so the version line parses directly with int.Parse.
                WriteSW = new StreamWriter(PositionFileFullPath, false);

                //String Make
                String Register = "0000,";
                String Used = "00,";

                //Get Version
                WriteSW.WriteLine(PositionFileVersion.ToString());

                //Register File
                StringBuilder sb = new StringBuilder();
                // Builds 1024 "0000" entries and 1024 "00" entries, each line with its trailing
                // comma removed. A fresh file therefore maps every list position to slot 0 and
                // marks every slot free, so ReadPositionFile then sees NumberOfMedia 0 and
                // NextIndex 0.
                for (long i = 0; i < MediaMax; i++)
                {
                    sb.Append(Register);
                }
                sb.Remove((sb.Length - 1), 1);
                WriteSW.WriteLine(sb);

                //Used File
                sb.Clear();
                for (long i = 0; i < MediaMax; i++)
                {
                    sb.Append(Used);
                }
                sb.Remove((sb.Length - 1), 1);
                WriteSW.WriteLine(sb);

                //File Close
                WriteSW.Close();
                WriteSW = null;
            }
            catch (Exception)
            {
                // On failure the writer is closed so the file handle is not left open; the partly
                // written file stays on disk.
                if (WriteSW != null)
                {
                    WriteSW.Close();
                }
                Result = false;
            }

            return Result;
        }

        /// <summary>
        /// Writes the fixed layout the seek arithmetic relies on: the version padded to 32
        /// characters, the default common field padded to CommonField.LineSize, and 1024 blank rows
        /// of DiskInformation.LineSize spaces. A new file's version is PositionFileVersion, 3.
        /// </summary>
        private static bool CreareMediaInformationFile()
        {
            bool ret = true;

            try
            {
                // Opening by path with UTF-32 writes the 4-byte byte order mark at the start,
                // which completes the 140-byte header and which GetFileVersionForMediaInfoPSZ
                // skips.
                using (StreamWriter WriteSW = new StreamWriter(MediaInformationFileFullPath, false, Encoding.UTF32) { NewLine = "\r\n" }) // rows end in CR+LF on every platform
                {
                    string BlankValue = string.Empty;
                    BlankValue = BlankValue.PadRight(DiskInformation.LineSize);

                    
                    WriteSW.WriteLine(PositionFileVersion.ToString().PadRight(32));
                    WriteSW.WriteLine(new CommonField().GetData().PadRight(CommonField.LineSize));

                    for (long i = 0; i < MediaMax; i++)
                    {
                        WriteSW.WriteLine(BlankValue);
                    }
                    WriteSW.Flush();
                }
            }
            catch (Exception)
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Register File Write
        /// </summary>
        private static bool WritePositionFile(String Register, String Used)
        {
            //Retrun Flag
            Boolean Result = false;

            //Try
            int tryCounter = 0;
            Exception RetryException = null;
            // Makes at most three attempts. Each failed attempt is logged, counted in the finally
            // block and followed by a one-second sleep, so three failures take about three seconds
            // and then rethrow the last exception.
            while (tryCounter < 3)
            {
                //StreamWriter
                PositionFileSW = null;

                try
                {
                    //File Open
                    PositionFileSW = new StreamWriter(PositionFileFullPath, false);

                    //put Version
                    PositionFileSW.WriteLine(PositionFileVersion.ToString());
                    //Register File
                    PositionFileSW.WriteLine(Register);
                    //Used File
                    PositionFileSW.WriteLine(Used);

                    PositionFileSW.Flush();

                    Result = true;

                    break;
                }
                catch (Exception e)
                {
                    string cad2 = "catch exception and retry : ";
                    SxSDebugLog.WriteLine(cad2 + e, cad2 + e.GetType());
                    RetryException = e;
                }
                finally
                {
                    // Closing here on both paths means the file handle is never held between
                    // calls. The field is nulled so Finalise and FileIODisposer skip it.
                    if (PositionFileSW != null)
                    {
                        PositionFileSW.Close();
                        PositionFileSW = null;
                    }

                    //count include in finally
                    tryCounter++;
                }
                //sleep only not success
                if (Result == false)
                {
                    System.Threading.Thread.Sleep(1000);
                }
            }
            // Failures surface as an exception, not a false return, so callers depend on their own
            // catch blocks.
            if (Result == false)
            {
                //throw Exception instance
                throw RetryException;
            }
            //Return Result
            return Result;
        }

        /// <summary>
        /// Add Media Information
        /// </summary>
        /// <param name="Info">Media Informaion</param>
        private static bool AddPosition(PSZ.DataManagement.DiskInformation Info)
        {
            //Retrun Flag
            bool Result = false;

            //String Make
            string Register = string.Empty;
            string Used = string.Empty;

            //Register Serial Number List
            SerialNumberStructEx SNEx = new SerialNumberStructEx(Info.Info.SerialNumberEx_1, Info.Info.SerialNumberEx_2);
            if (SNEx.Serial_1 == string.Empty)
            {
                SNEx.Serial_1 = string.Empty;
            }
            if (SNEx.Serial_2 == string.Empty)
            {
                SNEx.Serial_2 = string.Empty;
            }
            // The serial pair and the name are appended, so they land at list position
            // NumberOfMedia, matching the RegisterList entry set next.
            SerialNumberListEx.Add(SNEx);

            //NameList
            NameList.Add(Info.Data.Name);

            //Update Resister & Used List
            RegisterList[(int)NumberOfMedia] = NextIndex; 
            // Order matters: the new slot is marked used before SetNextIndex searches, so the
            // search skips it, and NumberOfMedia is incremented only after
            // RegisterList[NumberOfMedia] is set. For example, with 3 media and NextIndex 5,
            // RegisterList[3] becomes 5, UsedList[5] becomes 1, NextIndex moves to the lowest
            // other free slot and NumberOfMedia becomes 4.
            UsedList[NextIndex] = UsedMediaInformation;

            //Set Next Index
            SetNextIndex();

            //Media Information Write
            NumberOfMedia++;

            //Make Register & Used List
            UpdateUsedList(ref Used);
            // Both strings are rebuilt from the whole lists, and the position file is rewritten in
            // full on every add.
            UpdateRegisterList(ref Register);

            Result = WritePositionFile(Register, Used);

            return Result;
        }

        /// <summary>
        /// Make Data for Update
        /// </summary>
        /// <param name="RegisterIndex">Register Index</param>
        /// <param name="Info">Information</param>
        /// <param name="NewData">New Data</param>
        private static bool MakeUpdateData(int RegisterIndex, PSZ.DataManagement.DiskInformation Info, ref PSZ.DataManagement.DiskInformation NewData)
        {
            //Retrun Flag
            Boolean Result;

            // A new record is read from the slot in the current row format, then Info is merged
            // into it. On a failed read NewData stays a blank record and false is returned.
            NewData = new PSZ.DataManagement.DiskInformation();

            //Read Media Information
            Result = ReadMediaInformationFile(RegisterIndex, NewData);
            //if Read Data & New Data
            if (Result == true)
            {
                NewData.Merge(Info);
            }

            //Return Resutl
            return Result;
        }

        /// <summary>
        /// Delete Media Information
        /// </summary>
        /// <param name="Index">Delete Index</param>
        private static Boolean DeleteMediaInfo(Int32 Index)
        {
            //Retrun Flag
            Boolean Result;

            //String Make
            String Register = string.Empty;
            // Index is a list position; the first RemoveAt throws on an out-of-range index before
            // anything changes. The slot behind the entry is marked free, the entry is removed so
            // later positions shift down by one, and a 0 is appended so RegisterList keeps its
            // length.
            String Used = string.Empty;



            //Delete Serial Number List
            SerialNumberListEx.RemoveAt(Index);

            //Delete NameList
            NameList.RemoveAt(Index);

            //Used List指定インデックスを未使用にする
            UsedList[RegisterList[Index]] = UsedStatusNon;

            //Register List削除
            RegisterList.RemoveAt(Index);

            //Register List追加
            RegisterList.Add(0);

            //Set Next Index
            SetNextIndex();

            //Number Of Media -1
            NumberOfMedia--;

            //Make Register & Used List
            UpdateUsedList(ref Used);
            // The freed row is not blanked in the media file; it is only marked free, and the next
            // Add that picks that slot overwrites it. Example: RegisterList [5,2,7,...] with Index
            // 1 frees slot 2, giving [5,7,...,0], and NextIndex becomes 2 unless a lower slot is
            // free.
            UpdateRegisterList(ref Register);

            //Write Position
            Result = WritePositionFile(Register, Used);

            return Result;
        }

        /// <summary>
        /// Write MediaInformationFile
        /// </summary>
        /// <param name="RegisterIndex">Update Index</param>
        /// <param name="Info">Media Information</param>
        private static Boolean WriteMediaInformationFile(int RegisterIndex, PSZ.DataManagement.DiskInformation Info)
        {
            //Retrun Flag
            Boolean Result = true;
            Int64 Seek = 0;
            Int64 MediaPosition = 0;
            // Rows start after the 140-byte header and the 428-byte common field, at byte 568, and
            // each row is 5628 bytes. RegisterIndex 2 therefore starts at 568 + 11,256 = 11,824.
            int HeaderByteSizePart = 140;
            int CommonInformationPart = 428;
            int OneRowLength = 5628;

            //Common Information Map Position
            Int64 CommonInformationPosition = HeaderByteSizePart + CommonInformationPart;
            //Media Information Map Position
            Int64 MediaInformationPosition = RegisterIndex * OneRowLength;

            //File Seek
            long tmpCommonPos = MediaInformationFS.Seek(CommonInformationPosition, SeekOrigin.Begin);
            // The second seek is relative to the first, and both landing positions are checked. A
            // mismatch returns false without writing.
            MediaPosition = MediaInformationFS.Seek(MediaInformationPosition, SeekOrigin.Current);
            if ((tmpCommonPos == CommonInformationPosition) && (MediaPosition == CommonInformationPosition + MediaInformationPosition))
            {   
                StreamWriter WriteSW = new StreamWriter(MediaInformationFS, Encoding.UTF32) { NewLine = "\r\n" }; // rows end in CR+LF on every platform
                // Padded to DiskInformation.LineSize so the row keeps its fixed width. The writer
                // is flushed and left undisposed so MediaInformationFS stays open.
                WriteSW.WriteLine(Info.GetData().PadRight(DiskInformation.LineSize));
                WriteSW.Flush();
            }
            else
            {
                Result = false;
            }

            //Return Result
            return Result;
        }

        /// <summary>
        /// Read MediaInformationFile
        /// </summary>
        /// <param name="RegisterIndex">Register Index</param>
        /// <param name="Info">Media Information</param>
        private static Boolean ReadMediaInformationFile(int RegisterIndex, PSZ.DataManagement.DiskInformation Info, FileUpdateInformationPSZ info = null)
        {
            //Retrun Flag
            Boolean Result = true;

            //Value Storing RowData
            string RowData = string.Empty;

            /* データファイル読み込み */
            if (info == null || info.Mode == FileUpdateModePSZ.Necessity4_0_0)
            {
                // No info, or an info in Necessity4_0_0 mode, means the current 5628-byte rows.
                // Any other mode, such as Necessity3 when migrating version 1 files, means
                // 4064-byte rows parsed by SetData_V3.
                RowData = ReadMediaInformationFile(RegisterIndex);
            }
            else
            {
                RowData = ReadMediaInformationFile_V3(RegisterIndex);
            }

            /* データ解釈 */
            if (RowData == string.Empty)
            {
                // An empty row string reports failure without parsing.
                Result = false;
            }
            else if (info == null || info.Mode == FileUpdateModePSZ.Necessity4_0_0)
            {
                Result = Info.SetData(RowData);
            }
            else
            {
                Result = Info.SetData_V3(RowData);
            }

            //Return Result
            return Result;
        }

        /// <summary>
        /// Data File Read
        /// </summary>
        /// <param name="RegisterIndex">Register Index</param>
        private static string ReadMediaInformationFile(int RegisterIndex)
        {
            //Seek
            Int64 tmpCommonPos = 0;
            Int64 MediaPosition = 0;

            //Value Storing RowData
            string RowData = null;

            int HeaderByteSizePart = 140;
            int CommonDataFieldPart = 428;
            // Uses the same offsets as WriteMediaInformationFile: the row for slot n starts at 568
            // + n × 5628. When either seek lands elsewhere, RowData stays null.
            int OneRowLength = 5628;

            //Common Information Map Position
            Int64 CommonInformationPosition = HeaderByteSizePart + CommonDataFieldPart;
            //Media Information Map Position
            Int64 MediaInformationPosition = RegisterIndex * OneRowLength;

            //File Seek
            tmpCommonPos = MediaInformationFS.Seek(CommonInformationPosition, SeekOrigin.Begin);
            MediaPosition = MediaInformationFS.Seek(MediaInformationPosition, SeekOrigin.Current);

            //File Seek OK
            if ((tmpCommonPos == CommonInformationPosition) && (MediaPosition == CommonInformationPosition + MediaInformationPosition))
            {
                byte[] buf = new byte[OneRowLength];
                // The buffer is decoded as UTF-32 in full, so the string includes the row's
                // padding and line end.
                MediaInformationFS.Read(buf, 0, buf.Length);
                RowData = Encoding.UTF32.GetString(buf);
            }

            return RowData;
        }

        private static string ReadMediaInformationFile_V3(int RegisterIndex)
        {
            //Seek
            Int64 tmpCommonPos = 0;
            Int64 MediaPosition = 0;

            //Value Storing RowData
            string RowData = null;

            int HeaderByteSizePart = 140;
            // Older row width of 4064 bytes placed after the same 568-byte prefix; slot 2 starts
            // at 568 + 8,128 = 8,696.
            int PositionFileV3RowLength = 4064;
            int CommonDataFieldPart = 428;

            //Common Information Map Position
            Int64 CommonInformationPosition = HeaderByteSizePart + CommonDataFieldPart;
            //Media Information Map Position
            Int64 MediaInformationPosition = RegisterIndex * PositionFileV3RowLength;

            //File Seek
            tmpCommonPos = MediaInformationFS.Seek(CommonInformationPosition, SeekOrigin.Begin);
            MediaPosition = MediaInformationFS.Seek(MediaInformationPosition, SeekOrigin.Current);

            //File Seek OK
            if ((tmpCommonPos == CommonInformationPosition) && (MediaPosition == CommonInformationPosition + MediaInformationPosition))
            {
                byte[] buf = new byte[PositionFileV3RowLength];
                MediaInformationFS.Read(buf, 0, buf.Length);

                RowData = Encoding.UTF32.GetString(buf);
            }

            return RowData;
        }

        /// <summary>
        /// Update Used List
        /// </summary>
        /// <param name="Used">Used List String</param>
        private static void UpdateUsedList(ref string Used)
        {
            int tmpIndex = 0;

            foreach (byte obj in UsedList)
            {
                // Values are appended to the string the caller passes in, which is empty at every
                // call here. "x" gives minimal lowercase hex, so flag 1 becomes "1", and
                // ReadPositionFile parses it back with HexNumber.
                Used += obj.ToString("x");
                if (tmpIndex < UsedList.Count - 1)
                {
                    Used += ",";
                }
                tmpIndex++;
            }
        }

        /// <summary>
        /// Update Register List
        /// </summary>
        /// <param name="Register">Register List String</param>
        private static void UpdateRegisterList(ref string Register)
        {
            int tmpIndex = 0;

            foreach (UInt16 obj in RegisterList)
            {
                // The cast to Int16 leaves slots 0–1023 unchanged, so 1023 is written as "3ff".
                Int16 tmpVal = (Int16)obj;
                Register += tmpVal.ToString("x");
                if (tmpIndex < RegisterList.Count - 1)
                {
                    Register += ",";
                }
                tmpIndex++;
            }
        }

        /// <summary>
        /// Set Next Index
        /// </summary>
        private static void SetNextIndex()
        {
            //Search Used
            for (UInt16 i = 0; i < UsedList.Count; i++)
            {
                // Takes the lowest free slot. When every slot is used, NextIndex keeps its
                // previous value, and Add avoids that case by checking NumberOfMedia against
                // MediaMax.
                if (UsedList[i] == UsedStatusNon)
                {
                    NextIndex = i;
                    break;
                }
            }
        }

        /// <summary>
        /// Data File存在チェック
        /// </summary>
        private static Boolean DataFileExistsCheck()
        {
            //Retrun Flag
            Boolean Result = true;
            //File Exists Flag
            Boolean PositionFileExists = false;         //Position定義ファイル
            // A missing position file, or a present position file with a missing media file,
            // recreates both files from scratch, discarding any stored records. When both exist,
            // nothing changes.
            Boolean MediaInformationFileExists = false; //Media Information

            //Position定義ファイル
            PositionFileExists = File.Exists(PositionFileFullPath);
            //Media Information
            MediaInformationFileExists = File.Exists(MediaInformationFileFullPath);

            //ファイル存在チェック
            if (PositionFileExists != true)
            {
                //どちらかのファイルが存在しない

                //データファイルを強制作成
                Result = ForceCreateFile();
            }
            else if ((PositionFileExists == true) && (MediaInformationFileExists != true))
            {
                //どちらかのファイルが存在しない

                //データファイルを強制作成
                Result = ForceCreateFile();
            }
            else
            {
                //----
            }

            return Result;
        }

        /// <summary>
        /// データファイルの強制作成
        /// </summary>
        private static Boolean ForceCreateFile()
        {
            //Retrun Flag
            Boolean Result = true;

            //Position定義ファイルの作成
            Result = CrearePositionFile();
            //Media Informationファイルの作成
            if (Result == true)
            {
                // The media file is created only after the position file succeeds, so a failure on
                // the first leaves the old media file untouched.
                Result = CreareMediaInformationFile();
            }
            else
            {
                //----
            }

            return Result;
        }

        /// <summary>
        /// Make CSV Export First Line
        /// </summary>
        /// <param name="columns">Columns</param>
        /// <returns>When failed to read data file, null.</returns>
        private static string MakeExportFirstLine(IEnumerable<ExportDataColumn> columns)
        {
            var row = new List<string>();

            //Check FreeColumnName to Skip Blank Column
            CommonField common = null;
            // The common field is read once to learn which of the three free-column names are set.
            // A failed read returns null, which MakeExportFileData treats as failure.
            if (ReadCommonField(ref common) == false)
            {
                //Can't Read CommonField
                return null;
            }
            foreach (var col in columns)
            {
                if (col.ColumnType == ExportDataColumn.ColumnTypes.FreeColumns)
                {
                    // A FreeColumns entry expands into one header per non-empty free-column name,
                    // in index order 0 to 2, so two named free columns add two headers.
                    // MakeExportDataRow applies the same test so the data cells line up under
                    // them.
                    for (int i = 0; i < 3; i++)
                    {
                        string clumnName = common.GetFreeColumnName(i);
                        if (clumnName != "")
                        {
                            row.Add(clumnName);
                        }
                    }
                }
                else
                {
                    row.Add(col.ColumnName);
                }
            }
            // The header cells are joined by CSVUtil.StringsToCSVRow and the line ends with CR+LF.
            return CSVUtil.StringsToCSVRow(row) + "\r\n";
        }

        /// <summary>
        /// Make CSV Export Each Row
        /// </summary>
        /// <param name="columns">Columns</param>
        /// <param name="convert">Date Time Converter</param>
        /// <param name="info">Media Information</param>
        /// <param name="indexOfInfo">Index of Media Information</param>
        private static string MakeExportDataRow(IEnumerable<ExportDataColumn> columns, DateTimeBinaryToStringDelegate convert, PSZ.DataManagement.DiskInformation info, int indexOfInfo)
        {
            var row = new List<string>();

            foreach (var col in columns)
            {
                switch (col.ColumnType)
                {
                    case ExportDataColumn.ColumnTypes.MediaName:
                        // Name, free columns and comment pass through CSVUtil.StringsToCSVRow as
                        // one-element rows. Series, RAID, model and lifetime values are added as
                        // stored.
                        row.Add(CSVUtil.StringsToCSVRow(info.Data.Name));
                        break;
                    case ExportDataColumn.ColumnTypes.Series:
                        row.Add(info.Data.Series);
                        break;
                    case ExportDataColumn.ColumnTypes.RaidMode:
                        row.Add(info.Data.ApplicationDataRAID);
                        break;
                    case ExportDataColumn.ColumnTypes.ModelName:
                        row.Add(info.Data.ModelName);
                        break;
                    case ExportDataColumn.ColumnTypes.DiskState:
                        row.Add(info.Data.LifetimeStatus);
                        break;
                    case ExportDataColumn.ColumnTypes.LastUpdate:
                        // LastUpdatedDetail is handed to the caller-supplied converter, which
                        // decides the date text.
                        row.Add(convert(info.Data.LastUpdatedDetail));
                        break;
                    case ExportDataColumn.ColumnTypes.FreeColumns:
                        {
                            // The common field is re-read for every row that has a FreeColumns
                            // entry. A failed read throws FormatException, which
                            // MakeExportFileData catches.
                            CommonField common = null;
                            if (ReadCommonField(ref common) == false)
                            {
                                //Can't Read CommonField
                                throw new FormatException();
                            }

                            for (int i = 0; i < 3; i++)
                            {
                                if (common.GetFreeColumnName(i) != "")
                                {
                                    row.Add(CSVUtil.StringsToCSVRow(info.Data.GetFreeColumn(i)));
                                }
                            }
                        }
                        break;
                    case ExportDataColumn.ColumnTypes.Comment:
                        row.Add(CSVUtil.StringsToCSVRow(info.Data.Comment));
                        break;
                    case ExportDataColumn.ColumnTypes.Empty:
                        row.Add(string.Empty);
                        break;
                    default:
                        // An unhandled column type throws ArgumentException, which fails the whole
                        // export.
                        throw new ArgumentException();
                }
            }
            // Cells are joined with commas, then every CR+LF inside the row becomes LF, so each
            // record stays one line ending in CR+LF.
            return string.Join(",", row).Replace("\r\n", "\n") + "\r\n";
        }

        /// <summary>
        /// Make Media Information List ex
        /// </summary>
        private static bool MakeMediaInfoListEx()
        {
            //Retrun Flag
            Boolean Result = true;

            //Media Information New
            PSZ.DataManagement.DiskInformation MediaInformationPSZ = new PSZ.DataManagement.DiskInformation();

            //Initialize Lise
            SerialNumberListEx.Clear();
            // Clears and rebuilds both caches in list-position order from the media rows, reusing
            // one DiskInformation instance that each read overwrites. On the first failed row the
            // loop stops, so the caches hold only the entries before it.
            NameList.Clear();

            //Read List
            for (int I = 0; I < NumberOfMedia; I++)
            {
                //Read Media Information
                Result = ReadMediaInformationFile(RegisterList[I], MediaInformationPSZ);
                if (Result != true)
                {
                    break;
                }

                //Register Serial Number List
                SerialNumberStructEx SNEx = new SerialNumberStructEx(MediaInformationPSZ.Info.SerialNumberEx_1, MediaInformationPSZ.Info.SerialNumberEx_2);
                if (SNEx.Serial_1 == string.Empty)
                {
                    SNEx.Serial_1 = string.Empty;
                }
                if (SNEx.Serial_2 == string.Empty)
                {
                    SNEx.Serial_2 = string.Empty;
                }
                SerialNumberListEx.Add(SNEx);

                //NameList
                NameList.Add(MediaInformationPSZ.Data.Name);
            }

            //Return Result
            return Result;
        }

        /// <summary>
        /// データベース更新ステータスチェック
        /// </summary>
        private static bool UpdateStatusCheckPSZ(ref bool check)
        {
            bool ret = true;
            try
            {
                // Reads the bool? setting Common/UpdateStatus. A null value compares unequal to
                // true, so check becomes false. Errors are logged and rethrown, so callers see an
                // exception rather than false.
                bool? bStatus = SettingManager.GetValue(
                    SettingManager.XMLFileLocalMachineRootPath
                                    .SubPath("Common")
                            .SubKey<bool>("UpdateStatus")
                            );

                check = bStatus == true;
            }
            catch (Exception e)
            {
                ret = false;
                check = false;
                SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                throw e;
            }
            return ret;
        }

        /// <summary>
        /// バックアップファイルの存在チェック
        /// </summary>
        private static bool BuckupDataFileExistsPSZ()
        {
            //Retrun Flag
            Boolean Result = true;

            try
            {
                Boolean PositionFileBkExists       = false; //Position定義ファイルBK
                Boolean MediaInformationFileBkExists = false; //Media Information Map Bk

                //Position定義ファイル
                PositionFileBkExists = File.Exists(PositionFileBkFullPath);

                //Media Informaion
                MediaInformationFileBkExists = File.Exists(MediaInformationFileBkFullPath);

                //ファイル存在チェック
                if ((PositionFileBkExists != true) || (MediaInformationFileBkExists != true))
                {
                    // True only when both backup copies exist; one without the other counts as no
                    // backup.
                    Result = false;
                }
                else
                {
                    //----
                }
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                throw e;
            }

            return Result;
        }

        /// <summary>
        /// データファイル削除
        /// </summary>
        /// <param name="f1">Position定義ファイル削除指定</param>
        /// <param name="f2">MediaInformationFile削除指定</param>
        private static bool OriginalDataFileDeletePSZ(bool f1 = true, bool f2 = true)
        {
            //Retrun Flag
            Boolean Result = true;

            // f1 and f2 choose which of the two data files to delete. A file that does not exist
            // is skipped.
            try
            {
                //Position定義ファイル
                if (File.Exists(PositionFileFullPath) == true)
                {
                    if (f1 == true)
                    {
                        File.Delete(PositionFileFullPath);
                    }
                }

                //Media Informationファイル
                if (File.Exists(MediaInformationFileFullPath) == true)
                {
                    if (f2 == true)
                    {
                        File.Delete(MediaInformationFileFullPath);
                    }
                }
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                throw e;
            }

            return Result;
        }

        /// <summary>
        /// データベースアップデート事前処理
        /// </summary>
        private static bool DatabaseUpdatePreprocessingPSZ(ref bool BuckupSkip)
        {
            bool ret = true;

            BuckupSkip = false;

            try
            {
                // Runs when a previous migration was left unfinished. If both backups exist, the
                // current files are deleted and replaced by copies of the backups, and BuckupSkip
                // tells the engine not to back up again. Otherwise any stray backup is deleted and
                // preprocessing counts as done.
                ret = BuckupDataFileExistsPSZ();
                if (ret == true)
                {
                    // すでにバックアップあるならBKをOriginalへCopyする
                    ret = OriginalDataFileDeletePSZ();
                    if (ret == true)
                    {
                        ret = DataFileRecoverPSZ();
                        if (ret == true)
                        {
                            BuckupSkip = true;
                        }
                    }
                }
                else
                {
                    //------ 前テスト異常終了の可能性ありを一応考慮
                    //一旦いらずのバックアップを削除。
                    BuckupDataFileDeletePSZ();
                    //OriginalのBackupはない状態
                    ret = true;
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            return ret;
        }

        /// <summary>
        /// データベース更新のキャンセル状態
        /// </summary>
        private static bool DatabseUpdateIsCancelPSZ
        {
            get
            {
                bool result = false;
                // Calls the caller's IsCancel delegate on every read, so each check in the engine
                // asks again. Without a delegate, the update is never cancelled.
                if (DBUpInfo.IsCancel != null)
                {
                    result = DBUpInfo.IsCancel();
                }
                return result;
            }
        }

        /// <summary>
        /// データベース更新の進捗通知
        /// </summary>
        private static void DatabseUpdateProgressUpdatePSZ()
        {
            // Progress is reported only when both delegates are set and the update is not
            // cancelled; once cancelled, later signals are dropped.
            if (DBUpInfo.IsCancel != null && DBUpInfo.ProgressUpdate != null &&
                DatabseUpdateIsCancelPSZ == false)
            {
                DBUpInfo.ProgressUpdate();
            }
        }
        #region For Get Each File Version,DataSet for that.

        private static bool GetFileVersionForPositionFilePSZ(ref int version)
        {
            bool ret = false;
            version = 0;
            try
            {
                using (StreamReader SR = new StreamReader(PositionFileFullPath))
                {
                    // The first line of the position file is its version. int.Parse throws on
                    // anything that is not an integer; that is logged and returned as false, with
                    // version left at 0.
                    string strVer = SR.ReadLine();
                    if (strVer == null)
                    {
                        ret = false;
                    }
                    else
                    {
                        version = int.Parse(strVer);
                        ret = true;
                    }
                }
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                ret = false;
            }
            return ret;
        }

        private static bool ReadByteBlock(System.IO.FileStream fs, ref byte[] buf, long begin)
        {
            // Returns true when the seek lands exactly at begin and the read has been issued.
            if (fs.Seek(begin, System.IO.SeekOrigin.Begin) == begin)
            {
                fs.Read(buf, 0, buf.Length);
                return true;
            }
            return false;
        }

        private static int GetUTF32VersionNumber(System.IO.FileStream fs, long skipByteCount, long versionByteCount)
        {
            byte[] buf = new byte[versionByteCount];
            if (ReadByteBlock(fs, ref buf, skipByteCount) == true)
            {
                try
                {
                    // int.Parse allows leading and trailing white space, so a version such as "3"
                    // padded with 31 spaces parses. A parse failure or a failed seek gives -1.
                    return int.Parse(Encoding.UTF32.GetString(buf));
                }
                catch (Exception)
                {
                    //--
                }
            }
            return -1;
        }

        /// <summary>
        /// データファイル(MediaInformation)のバージョン取得
        /// </summary>
        /// <param name="version">バージョン</param>
        private static bool GetFileVersionForMediaInfoPSZ(ref int version)
        {
            bool ret = false;
            version = GetUTF32VersionNumber(MediaInformationFS, 4L, 128L); //BOM(4byte)の後ろ、UTF-32で32文字
            // Reads from the already open MediaInformationFS, so FileIOSetup must run first. A -1
            // from the reader becomes a false return.
            if (version != -1)
            {
                ret = true;
            }
            return ret;
        }

        private static FileUpdateInformationPSZ CheckFileVersionAll()
        {
            FileUpdateInformationPSZ info = new FileUpdateInformationPSZ();

            int ver1 = 0;
            int ver2 = 0;

            // Both reads must succeed for either version to be stored; otherwise both stay 0 and
            // Mode reports Necessity1. The position file is read through its own reader, while the
            // media version needs the open stream.
            if ( (GetFileVersionForPositionFilePSZ(ref ver1) == true) &&
                    (GetFileVersionForMediaInfoPSZ(ref ver2) == true))
            {
                info.PositionFileVersion = ver1;
                info.MediaInfoFileVersion = ver2;
            }
            return info;
        }

        #endregion
        #region Data File Operation

        private static bool DataFileBackupPSZ()
        {
            //Retrun Flag
            Boolean Result = true;

            // Copies each existing data file over its .bk name, replacing any older backup. A
            // missing original is skipped, and BuckupDataFileExistsPSZ then reports no backup.
            try
            {
                //Position定義ファイル
                if (File.Exists(PositionFileFullPath) == true)
                {
                    //Position定義ファイルBK
                    File.Copy(PositionFileFullPath, PositionFileBkFullPath, true);
                }

                //Media InformationファイルMap
                if (File.Exists(MediaInformationFileFullPath) == true)
                {
                    //Media Information Map BK
                    File.Copy(MediaInformationFileFullPath, MediaInformationFileBkFullPath, true);
                }
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                throw e;
            }

            return Result;
        }

        /// <summary>
        /// データベース更新(ステップ1)
        /// </summary>
        private static bool DatabaseUpdatePSZStep1(FileUpdateInformationPSZ info)
        {
            bool ret = true;

            try
            {
                //単純な考慮 残らないようにする
                BuckupDataFileDeletePSZ();

                // Old backups are deleted first so the copies made next come from the current
                // files. The size check compares the media file with the length expected for its
                // reported version and recreates both files on a mismatch, so the backup is taken
                // from whatever files remain after that.
                ret = DataFileSizeCheckPSZ(true, info);
                if (ret == true)
                {
                    ret = DataFileBackupPSZ();
                }
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                ret = false;
            }
            return ret;
        }

        #endregion

        /// <summary>
        /// Signatures of the callbacks that DatabaseUpdate and MakeExportFileData accept. The
        /// converter turns a stored long date value into the text placed in the export.
        /// </summary>
        public delegate bool _IsCancel();
        public delegate void _ProgressUpdate();
        public delegate string DateTimeBinaryToStringDelegate(long dateTimeBinary);

        /// <summary>
        /// db更新状態を格納
        /// </summary>
        /// <param name="Status">状態</param>
        private static bool SetPSZStatusCheck(bool Status)
        {
            bool Result = true;

            try
            {
                // Writes Common/UpdateStatus. True marks a migration in progress, so the next
                // engine run sets its roll-back flag. Write errors are logged and rethrown.
                SettingManager.SetValue(
                    SettingManager.XMLFileLocalMachineRootPath
                                .SubPath("Common")
                        .SubKey<bool>("UpdateStatus")
                        , Status
                        );
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                throw e;
            }
            return Result;
        }

        /// <summary>
        /// データファイル削除
        /// </summary>
        private static bool OriginalDataFileDeletePSZ()
        {
            //Retrun Flag
            Boolean Result     = true;
            Boolean DeletePFile = true;
            Boolean DeleteMFile = true;

            // Deletes both data files when present, since both flags are fixed at true. Errors are
            // rethrown, so a file that cannot be deleted aborts the calling step.
            try
            {
                //Position定義ファイル
                if (File.Exists(PositionFileFullPath) == true)
                {
                    if (DeletePFile == true)
                    {
                        File.Delete(PositionFileFullPath);
                    }
                }

                //Media Informationファイル
                if (File.Exists(MediaInformationFileFullPath) == true)
                {
                    if (DeleteMFile == true)
                    {
                        File.Delete(MediaInformationFileFullPath);
                    }
                }
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                throw e;
            }

            return Result;
        }

        private static bool DatabaseUpdatePSZFromV3_4(CommonField Common, ref PSZ.DataManagement.DiskInformation[] List, bool Ver4)
        {
            bool ret = true;

            try
            {
                // Starts from freshly created version-3 files. ReadPositionFile then loads the
                // empty lists (NumberOfMedia 0, NextIndex 0), and FileIOSetup opens the new media
                // file.
                ret = ForceCreateFile();
                if (ret == true)
                {
                    ret = ReadPositionFile();
                    if (ret == true)
                    {
                        ret = FileIOSetup();
                    }
                }
                if (ret == true)
                {
                    // WriteCommonField, like Add, returns false unless IsInitialized is already
                    // true, so this rebuild only works after a successful Initialise.
                    ret = WriteCommonField(Common);
                }
                if (ret == true)
                {
                    foreach (PSZ.DataManagement.DiskInformation obj in List)
                    {
                        // Records are re-added one by one in their old list order, each converted
                        // by the DiskInformation constructor with the Ver4 flag. Add writes each
                        // to the lowest free slot, so they land in slots 0, 1, 2 and so on; the
                        // first failure stops the loop.
                        ret = Add(new DiskInformation(obj, Ver4));
                        if (ret != true)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                ret = false;
            }
            finally
            {
                bool ret1 = FileIODisposer();
                // A failed dispose only changes the result when everything before it succeeded, so
                // the first error is the one reported.
                ret = (ret == true) ? ret1 : ret;
            }
            return ret;
        }

        /// <summary>
        /// データベース更新(ステップ2)
        /// </summary>
        private static bool DatabaseUpdatePSZStep2_V3_0toV4_0(FileUpdateInformationPSZ info)
        {
            bool ret = true;

            try
            {
                DiskInformation[] miList = null;
                CommonField common = null;

                // The in-progress mark is set before anything is read or deleted. An interruption
                // from here on makes the next run start from the backup.
                ret = SetPSZStatusCheck(true);
                if (ret == true)
                {
                    ret = FileIOSetup();
                    if (ret == true)
                    {
                        ret = ReadCommonField(ref common);
                    }
                    if (ret == true)
                    {
                        ret = ReadPositionFile();
                        if (ret == true)
                        {
                            // Records are read in the row format chosen by info: 5628-byte rows
                            // for Necessity4_0_0 (version 2) and 4064-byte rows for Necessity3
                            // (version 1). The stream is then closed before the originals are
                            // deleted.
                            ret = Read(ref miList, info);
                            if (ret == true)
                            {
                                ret = FileIODisposer();
                            }
                        }
                    }
                }

                if (ret == true)
                {
                    // The originals are deleted only after every record and the common field are
                    // held in memory; DatabaseUpdatePSZFromV3_4 recreates them.
                    ret = OriginalDataFileDeletePSZ();
                }
                if (ret == true)
                {
                    if (info.Mode == FileUpdateModePSZ.Necessity4_0_0)
                    {
                        // For version 2 data, each record whose first or second vid/pid pair
                        // MediaIdentifyLimited.IsPSZ recognises gets its Series replaced. Records
                        // with missing ids are left as read.
                        foreach (DiskInformation obj in miList)
                        {
                            if (obj != null && obj.Info != null && obj.Info.vid_1 != null && obj.Info.pid_1 != null)
                            {
                                if (MediaIdentifyLimited.IsPSZ(obj.Info.vid_1, obj.Info.pid_1) == true)
                                {
                                    obj.Data.Series = MediaIdentifyLimited.GetSeriesNameForPSZ();
                                }
                            }

                            if (obj != null && obj.Info != null && obj.Info.vid_2 != null && obj.Info.pid_2 != null)
                            {
                                if (MediaIdentifyLimited.IsPSZ(obj.Info.vid_2, obj.Info.pid_2) == true)
                                {
                                    obj.Data.Series = MediaIdentifyLimited.GetSeriesNameForPSZ();
                                }
                            }
                        }

                        ret = DatabaseUpdatePSZFromV3_4(common, ref miList, true);
                    }
                    else
                    {
                        ret = DatabaseUpdatePSZFromV3_4(common, ref miList, false);
                    }
                }
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                ret = false;
            }
            finally
            {
                bool ret1 = FileIODisposer();
                ret = (ret == true) ? ret1 : ret;
            }
            return ret;
        }
        /// <summary>
        /// データベース更新(ステップ2)
        /// </summary>
        private static bool DatabaseUpdatePSZStep2(FileUpdateInformationPSZ info)
        {
            bool ret = true;

            try
            {
                // StartいらずのPosition version崩れはロールバック扱いで対応
                if (info.Mode == FileUpdateModePSZ.Necessity3 || info.Mode == FileUpdateModePSZ.Necessity4_0_0)
                {
                    // Only Necessity3 and Necessity4_0_0 can be migrated. Necessity1, where a
                    // version could not be read, makes step 2 fail, so the engine restores a
                    // backup taken in this run.
                    ret = DatabaseUpdatePSZStep2_V3_0toV4_0(info);
                }
                else
                {
                    ret = false;
                }
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// データベース更新(ステップ3)
        /// </summary>
        private static bool DatabaseUpdatePSZStep3()
        {
            bool ret = true;

            try
            {
                // The in-progress mark is cleared before the backups are removed. If clearing
                // throws, the backups are kept and step 3 reports false.
                ret = SetStatusCheckPSZ(false);
                if (ret == true)
                {
                    BuckupDataFileDeletePSZ();
                }
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                ret = false;
            }
            return ret;
        }

        private static void BuckupDataFileDeletePSZ()
        {
            // Deletes whichever backup files exist; errors are logged and rethrown.
            try
            {
                //Position定義ファイル
                if (File.Exists(PositionFileBkFullPath) == true)
                {
                    //Position定義ファイルBK
                    File.Delete(PositionFileBkFullPath);
                }

                //Media InformationファイルMap
                if (File.Exists(MediaInformationFileBkFullPath) == true)
                {
                    //Media Information Map BK
                    File.Delete(MediaInformationFileBkFullPath);
                }
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                throw e;
            }
        }
        /// <summary>
        /// データファイルサイズチェック
        /// </summary>
        /// <param name="AllRest">Position定義ファイルを事前チェックで削除していたらtrue</param>
        /// <param name="info">データファイル更新情報</param>
        private static bool DataFileSizeCheckPSZ(bool AllRest, FileUpdateInformationPSZ info)
        {
            bool ret = true;
            try
            {
                // Only the media file length is compared with info.MediaInfoFileSize. For example,
                // a version 3 file must be exactly 5,763,640 bytes, or both files are recreated
                // empty. A missing file throws from FileInfo.Length and is rethrown.
                FileInfo MIfi = new FileInfo(MediaInformationFileFullPath);

                // Media Information File Size Check
                if (MIfi.Length != (info.MediaInfoFileSize))
                {
                    //データファイルを強制作成
                    ret = ForceCreateFile();
                }
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                throw e;
            }

            return ret;
        }
        /// <summary>
        /// データファイルを元に戻す
        /// </summary>
        private static bool DataFileRecoverPSZ()
        {
            bool ret = true;

            // Copies each existing backup over its original. With only one backup present, only
            // that file is restored.
            try
            {
                //Position定義ファイル
                if (File.Exists(PositionFileBkFullPath) == true)
                {
                    //Position定義ファイルBK
                    File.Copy(PositionFileBkFullPath, PositionFileFullPath, true);
                }

                //Media Informationファイル
                if (File.Exists(MediaInformationFileBkFullPath) == true)
                {
                    //Media InformationBK
                    File.Copy(MediaInformationFileBkFullPath, MediaInformationFileFullPath, true);
                }
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                throw e;
            }

            return ret;
        }

        /// <summary>
        /// db更新状態を格納
        /// </summary>
        /// <param name="Status">状態</param>
        private static bool SetStatusCheckPSZ(bool Status)
        {
            bool Result = true;

            try
            {
                // Writes the same setting as SetPSZStatusCheck. Step 3 and the engine's recovery
                // path use it to clear the in-progress mark.
                SettingManager.SetValue(
                    SettingManager.XMLFileLocalMachineRootPath
                        .SubPath("Common")
                        .SubKey<bool>("UpdateStatus")
                        , Status
                        );
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                throw e;
            }

            return Result;
        }

        /// <summary>
        /// データベース更新エンジン
        /// </summary>
        private static bool DatabaseUpdateEnginePSZ(ref bool Update)
        {
            bool ret = true;

            /* iniのUpdateステータスチェック */
            bool UpdateStatus = false; //true ... アップデートに失敗した or 処理中断 or 前回データベース更新処理中
            bool BuckupSkip = false; //事前にバックアップのロールバックを行ったらtrue
            FileUpdateInformationPSZ info = null;
            // True once step 1 has taken a backup in this run. If a failure or cancel follows
            // while DataCheck is still false, the finally block restores that backup.
            bool BuckupMisson = false;
            // Returned to the caller through Update. It is set when the stored in-progress mark is
            // found or the versions need migration, and cleared once a requested migration branch
            // has run.
            bool RollBack = false;
            bool DataCheck = false;
            try
            {
                // A set UpdateStatus means an earlier migration did not finish. Only a run with
                // Update true repairs it through preprocessing; a plain Initialise just flags the
                // roll-back.
                ret = UpdateStatusCheckPSZ(ref UpdateStatus);
                if (ret == true)
                {
                    if (UpdateStatus == true)
                    {
                        //ここへ遷移するとき = 基本前回アップデート中断or失敗を指す
                        //ロールバックフラグを立てる
                        RollBack = true;
                        //そして事前処理を実行する
                        if (Update == true)
                        {
                            ret = DatabaseUpdatePreprocessingPSZ(ref BuckupSkip );
                        }
                    }
                }

                if (Update == true)
                {
                    DatabseUpdateProgressUpdatePSZ();//Progress Signal
                }

                if (ret == true && DatabseUpdateIsCancelPSZ == false)
                {
                    // The version check is skipped only in the Initialise case where a roll-back
                    // is already flagged. The stream is opened just to read the media version and
                    // is closed again right after.
                    if ((Update == false && RollBack == false) || Update == true)
                    {
                        ret = FileIOSetup();
                        if (ret == true)
                        {
                            info = CheckFileVersionAll(); // positionのVersion, miのVersion から更新モードを判定する
                            // Any mode other than Unnecessity, including Necessity1 when a version
                            // cannot be read, flags a roll-back.
                            if (info.Mode != FileUpdateModePSZ.Unnecessity)
                            {
                                RollBack = true;
                            }
                            ret = FileIODisposer();
                        }
                    }
                }

                if (Update == true)
                {
                    DatabseUpdateProgressUpdatePSZ();//Progress Signal
                }

                if (Update == true && DatabseUpdateIsCancelPSZ == false) //アップデートの仕事(&&キャンセルしてない)
                {
                    // Migration path: step 1 backs up unless preprocessing already restored a
                    // backup, step 2 rebuilds the files in the new format, and step 3 clears the
                    // mark and deletes the backups. A cancel between steps stops the chain.
                    if (ret == true && info != null && info.Mode != FileUpdateModePSZ.Unnecessity)
                    {
                        if (BuckupSkip == false)
                        {
                            //事前処理でバックアップが残っていたり、無理やりロールバックしていたら、アップデートステップ1を飛ばす
                            //乃至はアップデートに失敗した状態。ステップ1で再びバックアップしてはならない
                            BuckupMisson = ret = DatabaseUpdatePSZStep1(info);
                        }

                        if (ret == true && DatabseUpdateIsCancelPSZ == false)
                        {
                            DatabseUpdateProgressUpdatePSZ();//Progress Signal

                            DataCheck = ret = DatabaseUpdatePSZStep2(info);

                            if (ret == true && DatabseUpdateIsCancelPSZ == false)
                            {
                                DatabseUpdateProgressUpdatePSZ();//Progress Signal

                                ret = DatabaseUpdatePSZStep3();
                            }
                        }
                    }
                    else if (ret == true && info != null && info.Mode == FileUpdateModePSZ.Unnecessity) // 不要Update呼び出し①
                    {
                        // Both progress signals are still sent, keeping the total at five, and the
                        // media file size is still checked against its version.
                        DatabseUpdateProgressUpdatePSZ();//Progress Signal 不要と判断
                        DatabseUpdateProgressUpdatePSZ();//Progress Signal

                        ret = DataFileSizeCheckPSZ(false, info);
                    }

                    //アップデート処理後はロールバックフラグを下ろす
                    RollBack = false;
                }
                else if (Update == false) // 不要Update呼び出し②
                {
                    // On the Initialise path with current versions, the size is checked and
                    // leftover backups are deleted. When a roll-back is flagged by the stored
                    // status, info is null and nothing here runs.
                    if (info != null && info.Mode == FileUpdateModePSZ.Unnecessity)
                    {
                        ret = DataFileSizeCheckPSZ(false, info);
                        BuckupDataFileDeletePSZ();//Trash File Delete always ok on not update,So only use that force. 
                    }
                }
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                ret = false;
            }
            finally
            {
                // Recovery only restores a backup made in this run, and only when step 2 did not
                // succeed; a failure in step 3 after step 2 succeeded leaves the new files in
                // place. Errors during recovery are swallowed.
                if (ret == false || DatabseUpdateIsCancelPSZ == true)
                {
                    try
                    {
                        if (BuckupMisson == true && DataCheck == false)
                        {
                            //失敗 or Cancel - しかもCancel可能タイミングであること(バックアップ操作->Write前)
                            ret = DataFileRecoverPSZ();
                            if (ret == true)
                            {
                                BuckupDataFileDeletePSZ();
                                // The in-progress mark is cleared only after the restore
                                // succeeded, so a failed restore leaves it set for the next run.
                                SetStatusCheckPSZ(false);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        //--
                    }
                }
                // All streams are closed on every exit path, so callers reopen what they need.
                bool tmpret = FileIODisposer();
                ret = (ret == true) ? tmpret : ret;

                Update = RollBack; //求められているのはRollBackを通過したか(以降、事前処理が実施されないフロー)
            }

            return ret;
        }

        #region Data File Operation

        /// <summary>
        /// データ初期化
        /// 1.データファイルの存在チェック(PSZ.List&&PSZ.Info)
        /// 　存在しない場合は、新規作成を行う
        /// 2.データファイルのサイズチェック(PSZ.List&&PSZ.Info)
        ///   サイズが規定値を下回っている場合は、新規作成を行う
        /// </summary>
        private static bool RecoveryFile()
        {
            //Retrun Flag
            Boolean Result = true;

            //Data File Exists Check
            Result = DataFileExistsCheck();
            // Existence is checked before size, so a missing file is recreated and then passes the
            // size check.
            if (Result == true)
            {
                //Data File Minimum SizeCheck
                Result = DataFileMinimumSizeCheck();
            }
            else
            {
                //----
            }

            //Return Result
            return Result;
        }

        /// <summary>
        /// データファイル最低サイズチェック
        /// </summary>
        private static bool DataFileMinimumSizeCheck()
        {
            //Retrun Flag
            bool Result = true;

            try
            {
                //Stream
                FileInfo PositionFI = new FileInfo(PositionFileFullPath);             //Position定義ファイル
                // A position file under PositionFileMinimumFileSize (3) bytes or a media file
                // under 8 bytes recreates both files. Any larger file passes this check regardless
                // of its content.
                FileInfo MediaInformationFI = new FileInfo(MediaInformationFileFullPath); //Media Information

                //Position定義ファイル
                if (PositionFI.Length < PositionFileMinimumFileSize)
                {
                    //データファイルを強制作成
                    Result = ForceCreateFile();
                }
                else if (MediaInformationFI.Length < 8)
                {
                    //データファイルを強制作成
                    Result = ForceCreateFile();
                }
                else
                {
                    //----
                }
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                Result = false;
            }

            //Return Result
            return Result;
        }

        /// <summary>
        /// Position.csv Read
        /// </summary>
        private static bool ReadPositionFile(bool Skip = true)
        {
            //Retrun Flag
            Boolean Result = true;

            //NextIndexセット済み情報
            Boolean NextIndexSet = false;

            //Used
            StreamReader ReadSR = null;
            string Version;
            string Register;
            string Used;

            //Read
            string[] RegisterS = null;
            string[] UsedS = null;

            try
            {
                // Reads exactly three lines: version, register list and used list; a missing line
                // fails the read. The line and count checks run before the in-memory lists are
                // cleared.
                ReadSR = new StreamReader(PositionFileFullPath);

                //Version Check
                Version = ReadSR.ReadLine();
                Register = ReadSR.ReadLine();
                Used     = ReadSR.ReadLine();

                if ((Version == null) ||
                     (Register == null) ||
                     (Used == null))
                {
                    Result = false;
                }
                else
                {
                    // Skip defaults to true and every call in this class uses the default, so the
                    // version line only has to exist.
                    if (Skip == false)
                    {
                        try
                        {
                            int ver = int.Parse(Version);
                            if (ver != PositionFileVersion)
                            {
                                //Format Error(like unknown version)
                                string cad = string.Format("Version Check Failed (dll ver:{0}, file ver:{1})", PositionFileVersion, ver);
                                SxSDebugLog.WriteLine(cad, cad);
                                Result = false;
                            }
                        }
                        catch (Exception)
                        {
                            //Format Error(like not int)
                            Result = false;
                        }
                    }

                    if (Result == true)
                    {
                        RegisterS = Register.Split(',');
                        UsedS = Used.Split(',');

                        // More than 1024 entries on either line fails the read. Fewer are
                        // accepted, and the lists then have that shorter length.
                        if ((RegisterS.Length > MediaMax) ||
                             (UsedS.Length > MediaMax))
                        {
                            Result = false;
                        }
                        else
                        {
                            //----
                        }
                    }
                }
                ReadSR.Close();
                ReadSR = null;

                //読み込めた
                if (Result == true)
                {
                    UsedList.Clear();
                    RegisterList.Clear();

                    //Register List
                    for (int RI = 0; RI < RegisterS.Length; RI++)
                    {
                        // Entries are hex, as written by UpdateRegisterList; "3ff" parses to 1023.
                        RegisterList.Add(UInt16.Parse(RegisterS[RI], System.Globalization.NumberStyles.HexNumber));
                    }

                    //Used List
                    NumberOfMedia = 0;
                    byte checkUsed = 0x00;
                    for (UInt16 i = 0; i < UsedS.Length; i++)
                    {                       
                        // Worked example: a used line "1,3,0,2" gives flags 1, 3, 0 and 0, because
                        // 2 lacks bit 0 and is treated as free. That yields NumberOfMedia 2 and
                        // NextIndex 2, the first free slot.
                        checkUsed = Byte.Parse(UsedS[i], System.Globalization.NumberStyles.HexNumber);

                        //Media Informationビットが立っていないものは未使用扱い
                        if ((checkUsed != UsedStatusNon) && ((checkUsed & UsedMediaInformation) == 0))
                        {
                            checkUsed = UsedStatusNon;
                        }
                        UsedList.Add(checkUsed);

                        if (UsedList[i] != UsedStatusNon)
                        {
                            NumberOfMedia++;
                        }

                        //Update NextIndex
                        if (NextIndexSet == false && UsedList[i] == UsedStatusNon)
                        {
                            NextIndex = i;
                            NextIndexSet = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
                if (ReadSR != null)
                {
                    ReadSR.Close();
                }
                Result = false;
            }

            //Return Result
            return Result;
        }

        /// <summary>
        /// Reset Used Status
        /// </summary>
        private static Boolean UsedStatusReset(Byte Status)
        {
            //Retrun Flag
            Boolean Result = true;

            //String Make
            String Register = string.Empty;
            String Used = string.Empty;

            try
            {
                //リストファイル説明読み込み
                Result = ReadPositionFile();

                if (Result == true)
                {
                    //Used List
                    for (int i = 0; i < UsedList.Count; i++)
                    {
                        // Clears the given flag bits in every slot, so Status 2 turns 3 into 1 and
                        // 2 into 0, then rewrites the position file with the register list
                        // unchanged.
                        UsedList[i] = (byte)(UsedList[i] & ~Status);
                    }

                    //Get All Position(Register & Used Position
                    UpdateUsedList(ref Used);
                    UpdateRegisterList(ref Register);


                    //RegisterFile Update
                    Result = WritePositionFile(Register, Used);
                }
                else
                {
                    //----
                }
            }
            catch (Exception e)
            {
                Result = false;
                SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
            }

            //Return Result
            return Result;
        }

        /// <summary>
        /// Position定義ファイル
        /// </summary>
        private static string PositionFileFullPath
        {
            // Each path is rebuilt from DataFilesRootDir on every access, so all four follow the
            // folder set by Initialise.
            get { return Path.Combine(DataFilesRootDir, FileName.PositionFile); }
        }

        /// <summary>
        /// Media Information ファイル
        /// </summary>
        private static string MediaInformationFileFullPath
        {
            get { return Path.Combine(DataFilesRootDir, @FileName.MediaInformationFile); }
        }

        /// <summary>
        /// Position定義ファイルBK
        /// </summary>
        private static string PositionFileBkFullPath
        {
            get { return Path.Combine(DataFilesRootDir, FileName.PositionFileBk); }
        }

        /// <summary>
        /// Media Information ファイルBK
        /// </summary>
        private static string MediaInformationFileBkFullPath
        {
            get { return Path.Combine(DataFilesRootDir, FileName.MediaInformationFileBk); }
        }

        /// <summary>
        /// Media Information File Open
        /// </summary>
        private static Boolean FileIOSetup()
        {
            //Retrun Flag
            Boolean Result = true;

            // Opens the existing media file for read and write; FileMode.Open fails when it is
            // missing, which returns false. The previous stream is not closed here, so callers run
            // FileIODisposer first.
            try
            {
                //Media Information
                MediaInformationFS = new FileStream(MediaInformationFileFullPath, FileMode.Open, FileAccess.ReadWrite);
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                Result = false;
            }

            //Return Result
            return Result;
        }

        /// <summary>
        /// Dispose
        /// </summary>
        private static Boolean FileIODisposer()
        {
            //Retrun Flag

            Boolean Result = true;

            try
            {
                // Each close is attempted separately with its errors ignored, so a failure on one
                // stream does not keep the other open. Disposing an already disposed FileStream
                // has no further effect, so repeated calls are harmless.
                try
                {
                    if (PositionFileSW != null)
                    {
                        PositionFileSW.Close();
                    }
                }
                catch (Exception)
                {
                    //----
                }

                try
                {
                    if (MediaInformationFS != null)
                    {
                        MediaInformationFS.Dispose();
                    }
                }
                catch (Exception)
                {
                    //----
                }
            }
            catch (Exception e)
            {
                Result = false;
                SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                throw e;
            }

            return Result;
        }

        #endregion

        #endregion Private Methods

        #region DebugAccess

        /// <summary>
        /// Exposes the live cache for reading and replacing, and the Obsolete attribute flags each
        /// use. The next MakeMediaInfoListEx clears and refills whatever list is set.
        /// </summary>
        [Obsolete("DebugSerialNumberListEx is for debugging.")]
        public static List<SerialNumberStructEx> DebugSerialNumberListEx
        {
            get { return SerialNumberListEx; }
            set{ SerialNumberListEx = value; }
        }

        #endregion

    }//end of class
}//end of namespace
