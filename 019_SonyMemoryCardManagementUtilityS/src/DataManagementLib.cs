using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using Sony.MemoryCardManagementUtility.Common;

namespace Sony.MemoryCardManagementUtility.SxS.DataManagement
{
    /// <summary>
    /// SxS database. Media records, the common field, lifetime history and archive paths are kept
    /// in fixed-width slot files under ApplicationDataPath; the position file lists the slot of
    /// each registered medium in registration order, and that order is the index callers use.
    /// The data service peer is reached over IPC through service.
    /// </summary>
    public static class DataManagementLib
    {
        #region Constants

        private class FileName
        {
            public const string PositionFile = "SxS_Position.csv";
            public const string MediaInformationFile = "SxS_MediaInformation.csv";
            public const string LifetimeInformationFile = "SxS_LifetimeInformation.dat";
            public const string ArchiveInformationFile = "SxS_ArchiveInformation.csv";
            public const string UpdateSuffix = ".new";
        }

        /// <summary>
        /// IPC port and object URI under which the data service peer publishes its RemoteObject.
        /// </summary>
        public const string IPCPortName = "SxSDataManagement";
        public const string IPCObjectURI = "RemoteObject";

        /// <summary>
        /// Slots in the current files: (MediaInfoFileSize - header - common field) / row bytes.
        /// </summary>
        public const UInt32 MediaMax = 12288;

        /// <summary>
        /// Index returned by Search and SearchEx when nothing matches.
        /// </summary>
        public const UInt16 IndexNotFound = 0xFFFF;

        private const string CRLF = "\r\n";
        private const int CharBytes = MeidaInfoBase.CharCodeMax;
        // BOM + version (32 chars) + CRLF, then the common field row.
        private const int MediaHeaderBytes = MeidaInfoBase.BomCode + (MeidaInfoBase.FileVersionCharCount + MeidaInfoBase.CR_LF) * CharBytes;
        private const int CommonFieldBytes = (CommonField.LineSize + MeidaInfoBase.CR_LF) * CharBytes;
        // BOM + version area of 32 chars including its CRLF.
        private const int ArchiveHeaderBytes = ArchiveInfo.BomCode + ArchiveInfo.FileVersionByteCount;
        private const int LifetimeDataSize_V2 = LifeTimeInfo_V_2_2.DataSize;

        /// <summary>
        /// Database Update Task Size: one progress signal per step of DatabaseUpdate.
        /// </summary>
        public static long DatabseUpdateTaskSize
        {
            get { return 4; }
        }

        /// <summary>
        /// Number of registered media.
        /// </summary>
        public static UInt32 NumberOfMedia = 0;

        #endregion

        #region Types

        /// <summary>
        /// Read: the files are an older version. They can be read (and exported as the backup
        /// list), and nothing is written until DatabaseUpdate has converted them.
        /// </summary>
        public enum DatabaseMode : int
        {
            Normal = 0,
            Read = 1
        }

        public struct DatabaseUpdateInformaion
        {
            public string NoDataString;
            public _IsCancel IsCancel;
            public _ProgressUpdate ProgressUpdate;
        }

        public delegate bool _IsCancel();
        public delegate void _ProgressUpdate();
        public delegate string DateTimeBinaryToStringDelegate(long dateTimeBinary);

        #endregion

        #region Variables

        private static object lockObj = new object();
        private static List<UInt16> RegisterList = new List<UInt16>();      // slot of each index
        private static List<string> SerialNumberListEx = new List<string>();
        private static List<string> NameList = new List<string>();
        private static bool IsInitialized = false;
        private static string DataFilesRootDir = "";
        private static int MediaFileVersion = MediaInfo.MediaInfoFileVersion;
        private static int LifetimeFileVersion = LifeTimeInfo.LifetimeInfoFileVersion;
        private static int ArchiveFileVersion = ArchiveInfo.ArchiveInfoFileVersion;
        private static IDataGridOperation DataGridOperation = null;
        private static DatabaseUpdateInformaion DBUpInfo;
        private static IpcClientChannel ClientChannel = null;

        /// <summary>
        /// Proxy of the data service peer, set by IPCClientSetting.
        /// </summary>
        public static RemoteObject service = null;

        private const string MutexName = "Sony.MemoryCardManagementUtility.SxS.DataManagement.DataManagementLib.Mutex";
        private static Mutex DataMutex = new Mutex(false, MutexName);

        #endregion

        #region Public Methods

        /// <summary>
        /// データベース初期化. Creates the files when any is missing (or when Reset is set), reads
        /// the position list and every record. Mode tells whether DatabaseUpdate is needed.
        /// </summary>
        public static bool Initialise(ref int Mode, bool Reset = false)
        {
            lock (lockObj)
            {
                bool Result = false;
                try
                {
                    DataFilesRootDir = ApplicationDataPath.GetPath();

                    string[] files = { PositionFileFullPath, MediaInformationFileFullPath, LifetimeFileFullPath, ArchiveFileFullPath };
                    if (Reset || !files.All(File.Exists))
                    {
                        CreateFiles("");
                    }
                    ReadFiles();
                    Mode = (int)(IsCurrentVersion ? DatabaseMode.Normal : DatabaseMode.Read);
                    Result = true;
                }
                catch (Exception e)
                {
                    SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                }
                IsInitialized = Result;
                return Result;
            }
        }

        /// <summary>
        /// データベース終了処理. With IPCRelease the client channel to the data service is
        /// released as well.
        /// </summary>
        public static bool Finalise(bool IPCRelease)
        {
            lock (lockObj)
            {
                IsInitialized = false;
                bool Result = true;
                if (IPCRelease && ClientChannel != null)
                {
                    try
                    {
                        ChannelServices.UnregisterChannel(ClientChannel);
                    }
                    catch (Exception e)
                    {
                        SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                        Result = false;
                    }
                    ClientChannel = null;
                    service = null;
                }
                return Result;
            }
        }

        /// <summary>
        /// Registers the IPC client channel once and creates the proxy of the data service. The
        /// peer is contacted only when a method of service is called.
        /// </summary>
        public static bool IPCClientSetting()
        {
            lock (lockObj)
            {
                try
                {
                    if (ClientChannel == null)
                    {
                        IpcClientChannel channel = new IpcClientChannel(IPCPortName + " client", new BinaryClientFormatterSinkProvider());
                        ChannelServices.RegisterChannel(channel, false);
                        ClientChannel = channel;
                    }
                    service = (RemoteObject)Activator.GetObject(typeof(RemoteObject), "ipc://" + IPCPortName + "/" + IPCObjectURI);
                    return service != null;
                }
                catch (Exception e)
                {
                    SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                    return false;
                }
            }
        }

        /// <summary>
        /// The grid that is told of every record added, updated or deleted here.
        /// </summary>
        public static void SetDataGridOperation(IDataGridOperation Operation)
        {
            DataGridOperation = Operation;
        }

        /// <summary>
        /// Registers a new medium in the lowest free slot; its lifetime history and archive paths
        /// start empty.
        /// </summary>
        public static bool Add(MediaInfo Info)
        {
            return Run(true, () =>
            {
                if (NumberOfMedia >= MediaMax) return false;
                UInt16 slot = 0;
                while (RegisterList.Contains(slot)) slot++;

                WriteMediaInfoRow(slot, Info);
                WriteBytes(LifetimeFileFullPath, LifetimeOffset(slot, LifeTimeInfo.DataSize), new byte[LifeTimeInfo.DataSize]);
                WriteText(ArchiveFileFullPath, ArchiveOffset(slot), string.Empty, ArchiveInfo.LineSize);

                RegisterList.Add(slot);
                SerialNumberListEx.Add(Info.Info.SerialNumberEx);
                NameList.Add(Info.Data.Name);
                NumberOfMedia = (UInt32)RegisterList.Count;
                WritePositionFile();
                if (DataGridOperation != null) DataGridOperation.Add(Info);
                return true;
            });
        }

        /// <summary>
        /// Merges Info into the stored record (see MediaInfo.Merge for which fields count as set)
        /// and writes it back.
        /// </summary>
        public static bool Update(UInt16 Index, MediaInfo Info)
        {
            return Run(true, () =>
            {
                if (Index >= NumberOfMedia || Info == null) return false;
                MediaInfo NewData = ReadMediaInfoRow(RegisterList[Index]);
                NewData.Merge(Info);
                WriteMediaInfoRow(RegisterList[Index], NewData);
                SerialNumberListEx[Index] = NewData.Info.SerialNumberEx;
                NameList[Index] = NewData.Data.Name;
                if (DataGridOperation != null) DataGridOperation.Update(NewData);
                return true;
            });
        }

        /// <summary>
        /// Deletes the medium with this extended serial number; false when none has it.
        /// </summary>
        public static bool DeleteEx(String SerialNumber)
        {
            return Run(true, () =>
            {
                int Index = SerialNumberListEx.IndexOf(SerialNumber);
                if (Index < 0) return false;
                RegisterList.RemoveAt(Index);
                SerialNumberListEx.RemoveAt(Index);
                NameList.RemoveAt(Index);
                NumberOfMedia = (UInt32)RegisterList.Count;
                WritePositionFile();
                if (DataGridOperation != null) DataGridOperation.Delete(SerialNumber);
                return true;
            });
        }

        /// <summary>
        /// Index of the medium with this name, or IndexNotFound; true whenever the database is
        /// initialised.
        /// </summary>
        public static bool Search(String Name, ref UInt16 Index)
        {
            UInt16 found = IndexNotFound;
            bool Result = Run(false, () => { found = (UInt16)NameList.IndexOf(Name); return true; });
            if (Result) Index = found;
            return Result;
        }

        /// <summary>
        /// Index of the medium with this extended serial number, or IndexNotFound.
        /// </summary>
        public static bool SearchEx(String SerialNumberEx, ref UInt16 Index)
        {
            UInt16 found = IndexNotFound;
            bool Result = Run(false, () => { found = (UInt16)SerialNumberListEx.IndexOf(SerialNumberEx); return true; });
            if (Result) Index = found;
            return Result;
        }

        /// <summary>
        /// Reads one record, converted from the layout of the file version on disk.
        /// </summary>
        public static bool Read(UInt16 Index, ref MediaInfo Info)
        {
            MediaInfo read = null;
            bool Result = Run(false, () =>
            {
                if (Index >= NumberOfMedia) return false;
                read = ReadMediaInfoRow(RegisterList[Index]);
                return true;
            });
            if (Result) Info = read;
            return Result;
        }

        /// <summary>
        /// Reads every record as written in T's layout.
        /// </summary>
        public static bool Read<T>(ref T[] MediaInfoList) where T : MeidaInfoBase, new()
        {
            T[] read = null;
            bool Result = Run(false, () =>
            {
                read = RegisterList.Select(slot => ReadRow<T>(slot)).ToArray();
                return true;
            });
            if (Result) MediaInfoList = read;
            return Result;
        }

        /// <summary>
        /// Reads every record, converted to the current layout; Data is null on failure.
        /// </summary>
        public static bool ReadMediaInfo(ref MediaInfo[] Data)
        {
            MediaInfo[] read = null;
            bool Result = Run(false, () =>
            {
                read = ReadAllMediaInfo();
                return true;
            });
            Data = read;
            return Result;
        }

        public static bool ReadCommonField(ref CommonField common)
        {
            CommonField read = null;
            bool Result = Run(false, () =>
            {
                read = ReadCommonFieldRow();
                return true;
            });
            if (Result) common = read;
            return Result;
        }

        /// <summary>
        /// Read-modify-write: only the names set in common replace the stored ones.
        /// </summary>
        public static bool WriteCommonField(CommonField common)
        {
            return Run(true, () =>
            {
                CommonField stored = ReadCommonFieldRow();
                stored.Merge(common);
                WriteText(MediaInformationFileFullPath, MediaHeaderBytes, stored.GetData(), CommonField.LineSize);
                return true;
            });
        }

        /// <summary>
        /// Appends today's lifetime values to the medium's history, or replaces them when today's
        /// row is already there.
        /// </summary>
        public static bool WriteLifetime(UInt16 Index, UInt16 LifeTime1, UInt32 LifeTime2, byte AlternativeRate, byte ExpireBit)
        {
            return Run(true, () =>
            {
                if (Index >= NumberOfMedia) return false;
                long offset = LifetimeOffset(RegisterList[Index], LifeTimeInfo.DataSize);
                byte[] data = ReadBytes(LifetimeFileFullPath, offset, LifeTimeInfo.DataSize);
                LifeTimeInfo info = new LifeTimeInfo();
                info.SetData(data);
                DateTime today = DateTime.Today;
                if (info.Updated(today))
                {
                    info.UpdateLastData(today, LifeTime1, LifeTime2, AlternativeRate, ExpireBit);
                }
                else
                {
                    info.AddData(today, LifeTime1, LifeTime2, AlternativeRate, ExpireBit);
                }
                info.GetDataString(data);
                WriteBytes(LifetimeFileFullPath, offset, data);
                return true;
            });
        }

        public static bool ReadArchivePath(UInt16 Index, ref List<string> PathList)
        {
            List<string> read = null;
            bool Result = Run(false, () =>
            {
                if (Index >= NumberOfMedia) return false;
                read = ReadArchiveRow(RegisterList[Index]);
                return true;
            });
            if (Result) PathList = read;
            return Result;
        }

        /// <summary>
        /// Stores up to three paths of at most 255 characters each.
        /// </summary>
        public static bool WriteArchivePath(UInt16 Index, List<string> PathList)
        {
            return Run(true, () =>
            {
                ArchiveInfo archive = new ArchiveInfo();
                if (Index >= NumberOfMedia || !archive.SetData(PathList)) return false;
                WriteText(ArchiveFileFullPath, ArchiveOffset(RegisterList[Index]), archive.GetDataString(), ArchiveInfo.LineSize);
                if (DataGridOperation != null) DataGridOperation.UpdateBackUpLocation(SerialNumberListEx[Index], archive.GetDataList());
                return true;
            });
        }

        /// <summary>
        /// Builds the export CSV: a title row, then one row per medium. Free columns appear only
        /// for the names set in the common field. Only the backup export may read files that still
        /// wait for DatabaseUpdate.
        /// </summary>
        public static bool MakeExportFileData(ref StringBuilder CSVData, IEnumerable<ExportDataColumn> columns, DateTimeBinaryToStringDelegate convert, bool IsBackup)
        {
            StringBuilder data = new StringBuilder();
            bool Result = Run(false, () =>
            {
                if (!IsBackup && !IsCurrentVersion) return false;
                CommonField common = ReadCommonFieldRow();
                List<int> free = Enumerable.Range(0, CommonField.FreeColumnsMaxCount).Where(i => !string.IsNullOrEmpty(common.GetFreeColumnName(i))).ToList();

                List<string> titles = new List<string>();
                foreach (ExportDataColumn col in columns)
                {
                    if (col.ColumnType == ExportDataColumn.ColumnTypes.FreeColumns)
                        titles.AddRange(free.Select(i => common.GetFreeColumnName(i)));
                    else
                        titles.Add(col.ColumnName);
                }
                data.Append(CSVUtil.StringsToCSVRow(titles) + CRLF);

                MediaInfo[] list = ReadAllMediaInfo();
                for (int index = 0; index < list.Length; index++)
                {
                    MediaInfo info = list[index];
                    List<string> row = new List<string>();
                    foreach (ExportDataColumn col in columns)
                    {
                        switch (col.ColumnType)
                        {
                            case ExportDataColumn.ColumnTypes.MediaName: row.Add(CSVUtil.StringsToCSVRow(info.Data.Name)); break;
                            case ExportDataColumn.ColumnTypes.ModelName: row.Add(CSVUtil.StringsToCSVRow(info.Data.ModelName)); break;
                            case ExportDataColumn.ColumnTypes.Series: row.Add(CSVUtil.StringsToCSVRow(info.Data.Series)); break;
                            case ExportDataColumn.ColumnTypes.Capacity: row.Add(info.Data.Capacity); break;
                            case ExportDataColumn.ColumnTypes.RewritingLife: row.Add(CSVUtil.StringsToCSVRow(info.Data.LifetimeStatus)); break;
                            case ExportDataColumn.ColumnTypes.LastUpdate: row.Add(convert(info.Data.LastUpdatedDetail)); break;
                            case ExportDataColumn.ColumnTypes.LastBackUp:
                                row.Add(info.Data.LastBackupedDetail == 0 ? "-" : convert(info.Data.LastBackupedDetail));
                                break;
                            case ExportDataColumn.ColumnTypes.BackUpPath:
                                // All paths in one cell, one per line.
                                row.Add(CSVUtil.StringsToCSVRow(string.Join("\n", ReadArchiveRow(RegisterList[index]).Where(p => p != string.Empty))));
                                break;
                            case ExportDataColumn.ColumnTypes.FreeColumns:
                                row.AddRange(free.Select(i => CSVUtil.StringsToCSVRow(info.Data.GetFreeColumn(i))));
                                break;
                            case ExportDataColumn.ColumnTypes.Comment: row.Add(CSVUtil.StringsToCSVRow(info.Data.Comment)); break;
                            default: throw new ArgumentException();
                        }
                    }
                    // Line breaks inside fields become \n, so only \r\n ends a record.
                    data.Append(string.Join(",", row).Replace(CRLF, "\n") + CRLF);
                }
                return true;
            });
            if (Result) CSVData = data;
            return Result;
        }

        /// <summary>
        /// Converts files of an older version to the current one. Every record is read in its old
        /// layout, the new files are written beside the old ones and then take their place, so a
        /// failure or a cancel before that leaves the old files as they were.
        /// </summary>
        public static bool DatabaseUpdate(DatabaseUpdateInformaion Info)
        {
            bool IsLocked = false;
            string suffix = FileName.UpdateSuffix;
            string[] files = { PositionFileFullPath, MediaInformationFileFullPath, LifetimeFileFullPath, ArchiveFileFullPath };
            try
            {
                IsLocked = DataMutex.WaitOne(30000);
                if (!IsLocked) return false;
                lock (lockObj)
                {
                    if (!IsInitialized) return false;
                    DBUpInfo = Info;
                    if (!ProgressAndContinue()) return true;

                    CommonField common = ReadCommonFieldRow();
                    MediaInfo[] list = ReadAllMediaInfo();
                    List<byte[]> lifetime = RegisterList.Select(ReadLifetimeBlock).ToList();
                    List<string> archive = RegisterList.Select(slot => CSVUtil.StringsToCSVRow(ReadArchiveRow(slot))).ToList();
                    if (!ProgressAndContinue()) return true;

                    // The records are renumbered into slots 0..n-1 of the new files.
                    CreateFiles(suffix);
                    WriteText(MediaInformationFileFullPath + suffix, MediaHeaderBytes, common.GetData(), CommonField.LineSize);
                    for (UInt16 slot = 0; slot < list.Length; slot++)
                    {
                        WriteText(MediaInformationFileFullPath + suffix, MediaRowOffset(slot, MediaInfo.LineSize), list[slot].GetData(), MediaInfo.LineSize);
                        WriteBytes(LifetimeFileFullPath + suffix, LifetimeOffset(slot, LifeTimeInfo.DataSize), lifetime[slot]);
                        WriteText(ArchiveFileFullPath + suffix, ArchiveOffset(slot), archive[slot], ArchiveInfo.LineSize);
                    }
                    RegisterList = Enumerable.Range(0, list.Length).Select(i => (UInt16)i).ToList();
                    WritePositionFile(suffix);
                    if (!ProgressAndContinue())
                    {
                        ReadFiles();
                        return true;
                    }

                    foreach (string path in files)
                    {
                        File.Copy(path + suffix, path, true);
                    }
                    ReadFiles();
                    DBUpInfo.ProgressUpdate?.Invoke();
                    return IsCurrentVersion;
                }
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                lock (lockObj)
                {
                    try { ReadFiles(); } catch (Exception) { IsInitialized = false; }
                }
                return false;
            }
            finally
            {
                foreach (string path in files)
                {
                    if (File.Exists(path + suffix)) File.Delete(path + suffix);
                }
                if (IsLocked) DataMutex.ReleaseMutex();
            }
        }

        #endregion

        #region private methods

        private static string PositionFileFullPath { get { return Path.Combine(DataFilesRootDir, FileName.PositionFile); } }
        private static string MediaInformationFileFullPath { get { return Path.Combine(DataFilesRootDir, FileName.MediaInformationFile); } }
        private static string LifetimeFileFullPath { get { return Path.Combine(DataFilesRootDir, FileName.LifetimeInformationFile); } }
        private static string ArchiveFileFullPath { get { return Path.Combine(DataFilesRootDir, FileName.ArchiveInformationFile); } }

        private static bool IsCurrentVersion
        {
            get
            {
                return MediaFileVersion == MediaInfo.MediaInfoFileVersion
                    && LifetimeFileVersion == LifeTimeInfo.LifetimeInfoFileVersion
                    && ArchiveFileVersion == ArchiveInfo.ArchiveInfoFileVersion;
            }
        }

        /// <summary>
        /// Runs an operation under the lock once the database is initialised; a write also needs
        /// the current file version. Exceptions are logged and give false.
        /// </summary>
        private static bool Run(bool IsWrite, Func<bool> operation)
        {
            lock (lockObj)
            {
                if (!IsInitialized || (IsWrite && !IsCurrentVersion)) return false;
                try
                {
                    return operation();
                }
                catch (Exception e)
                {
                    SxSDebugLog.WriteLine(e.ToString(), e.GetType().ToString());
                    return false;
                }
            }
        }

        /// <summary>
        /// Signals progress; false when the user has cancelled.
        /// </summary>
        private static bool ProgressAndContinue()
        {
            if (DBUpInfo.IsCancel != null && DBUpInfo.IsCancel()) return false;
            DBUpInfo.ProgressUpdate?.Invoke();
            return true;
        }

        private static long MediaRowOffset(int Slot, int LineSize)
        {
            return MediaHeaderBytes + CommonFieldBytes + (long)Slot * (LineSize + MeidaInfoBase.CR_LF) * CharBytes;
        }

        private static long ArchiveOffset(int Slot)
        {
            return ArchiveHeaderBytes + (long)Slot * (ArchiveInfo.LineSize + ArchiveInfo.CR_LF) * CharBytes;
        }

        private static long LifetimeOffset(int Slot, int DataSize)
        {
            return LifeTimeInfoBase.FileVersionByteCount + (long)Slot * DataSize;
        }

        /// <summary>
        /// Empty files of the current version: version headers and a blank common field.
        /// </summary>
        private static void CreateFiles(string Suffix)
        {
            RegisterList = new List<UInt16>();
            WritePositionFile(Suffix);
            WriteNewTextFile(MediaInformationFileFullPath + Suffix, MediaInfo.MediaInfoFileVersion.ToString().PadRight(MeidaInfoBase.FileVersionCharCount) + CRLF + new CommonField().GetData().PadRight(CommonField.LineSize) + CRLF);
            WriteNewTextFile(ArchiveFileFullPath + Suffix, ArchiveInfo.ArchiveInfoFileVersion.ToString().PadRight(ArchiveInfo.FileVersionCharCount - ArchiveInfo.CR_LF) + CRLF);
            File.WriteAllBytes(LifetimeFileFullPath + Suffix, Encoding.UTF32.GetBytes(LifeTimeInfo.LifetimeInfoFileVersion.ToString().PadRight(LifeTimeInfoBase.FileVersionByteCount / CharBytes)));
        }

        private static void WriteNewTextFile(string path, string text)
        {
            File.WriteAllBytes(path, Encoding.UTF32.GetPreamble().Concat(Encoding.UTF32.GetBytes(text)).ToArray());
        }

        /// <summary>
        /// Position file: the file version, then the slot of each index in hex.
        /// </summary>
        private static void WritePositionFile(string Suffix = "")
        {
            File.WriteAllText(PositionFileFullPath + Suffix,
                MediaInfo.MediaInfoFileVersion + CRLF + string.Join(",", RegisterList.Select(slot => slot.ToString("x"))) + CRLF);
        }

        /// <summary>
        /// Reads the position list, the file versions and every record's name and serial.
        /// </summary>
        private static void ReadFiles()
        {
            string[] lines = File.ReadAllLines(PositionFileFullPath);
            RegisterList = lines.Length < 2 || lines[1].Trim() == string.Empty
                ? new List<UInt16>()
                : lines[1].Split(',').Select(s => UInt16.Parse(s.Trim(), System.Globalization.NumberStyles.HexNumber)).ToList();
            NumberOfMedia = (UInt32)RegisterList.Count;

            MediaFileVersion = ReadVersion(MediaInformationFileFullPath, MeidaInfoBase.BomCode, MeidaInfoBase.FileVersionCharCount);
            ArchiveFileVersion = ReadVersion(ArchiveFileFullPath, ArchiveInfo.BomCode, ArchiveInfo.FileVersionCharCount);
            LifetimeFileVersion = ReadVersion(LifetimeFileFullPath, 0, LifeTimeInfoBase.FileVersionByteCount / CharBytes);

            MediaInfo[] list = ReadAllMediaInfo();
            SerialNumberListEx = list.Select(info => info.Info.SerialNumberEx).ToList();
            NameList = list.Select(info => info.Data.Name).ToList();
        }

        private static int ReadVersion(string path, long offset, int chars)
        {
            return int.Parse(Encoding.UTF32.GetString(ReadBytes(path, offset, chars * CharBytes)).Trim().TrimEnd('\0'));
        }

        private static MediaInfo[] ReadAllMediaInfo()
        {
            return RegisterList.Select(ReadMediaInfoRow).ToArray();
        }

        /// <summary>
        /// One record in the layout of the media file's version, converted to the current one.
        /// </summary>
        private static MediaInfo ReadMediaInfoRow(UInt16 Slot)
        {
            switch (MediaFileVersion)
            {
                case MediaInfo_V_2_2.MediaInfoFileVersion:
                    return new MediaInfo(ReadRow<MediaInfo_V_2_2>(Slot));
                case MediaInfo_V_4_2.MediaInfoFileVersion:
                    return new MediaInfo(ReadRow<MediaInfo_V_4_2>(Slot));
                default:
                    return ReadRow<MediaInfo>(Slot);
            }
        }

        private static T ReadRow<T>(UInt16 Slot) where T : MeidaInfoBase, new()
        {
            T info = new T();
            byte[] row = ReadBytes(MediaInformationFileFullPath, MediaRowOffset(Slot, info._LineSize), info._LineSize * CharBytes);
            info.SetData(Encoding.UTF32.GetString(row).TrimEnd());
            return info;
        }

        private static void WriteMediaInfoRow(UInt16 Slot, MediaInfo Info)
        {
            WriteText(MediaInformationFileFullPath, MediaRowOffset(Slot, MediaInfo.LineSize), Info.GetData(), MediaInfo.LineSize);
        }

        private static CommonField ReadCommonFieldRow()
        {
            CommonField common = new CommonField();
            common.SetData(Encoding.UTF32.GetString(ReadBytes(MediaInformationFileFullPath, MediaHeaderBytes, CommonField.LineSize * CharBytes)).TrimEnd());
            return common;
        }

        private static List<string> ReadArchiveRow(UInt16 Slot)
        {
            ArchiveInfo archive = new ArchiveInfo();
            archive.SetData(Encoding.UTF32.GetString(ReadBytes(ArchiveFileFullPath, ArchiveOffset(Slot), ArchiveInfo.LineSize * CharBytes)).TrimEnd('\0'));
            return archive.GetDataList();
        }

        /// <summary>
        /// A slot's history in the current layout; version 2 records (11 bytes, no expire bit) are
        /// converted.
        /// </summary>
        private static byte[] ReadLifetimeBlock(UInt16 Slot)
        {
            byte[] data = new byte[LifeTimeInfo.DataSize];
            if (LifetimeFileVersion == LifeTimeInfo.LifetimeInfoFileVersion)
            {
                return ReadBytes(LifetimeFileFullPath, LifetimeOffset(Slot, LifeTimeInfo.DataSize), LifeTimeInfo.DataSize);
            }
            LifeTimeInfo info = new LifeTimeInfo();
            info.SetData(ReadBytes(LifetimeFileFullPath, LifetimeOffset(Slot, LifetimeDataSize_V2), LifetimeDataSize_V2), LifeTimeInfo_V_2_2.LifetimeInfoFileVersion);
            info.GetDataString(data);
            return data;
        }

        /// <summary>
        /// Bytes past the end of the file read as zero.
        /// </summary>
        private static byte[] ReadBytes(string path, long offset, int count)
        {
            byte[] buf = new byte[count];
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                if (offset < fs.Length)
                {
                    fs.Seek(offset, SeekOrigin.Begin);
                    int read = 0, n;
                    while (read < count && (n = fs.Read(buf, read, count - read)) > 0) read += n;
                }
            }
            return buf;
        }

        private static void WriteBytes(string path, long offset, byte[] data)
        {
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
            {
                fs.Seek(offset, SeekOrigin.Begin);
                fs.Write(data, 0, data.Length);
            }
        }

        /// <summary>
        /// Writes one fixed-width row: the text padded to LineSize characters and CRLF. A longer
        /// text would run into the next row and is refused.
        /// </summary>
        private static void WriteText(string path, long offset, string text, int LineSize)
        {
            if (text.Length > LineSize) throw new FormatException("row longer than " + LineSize);
            WriteBytes(path, offset, Encoding.UTF32.GetBytes(text.PadRight(LineSize) + CRLF));
        }

        #endregion
    }
}
