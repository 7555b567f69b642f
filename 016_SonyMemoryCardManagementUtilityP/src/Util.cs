/*
 * Holds shared data types and constants for media information. PSZSystemInformation carries two
 * parallel sets of fields, suffixed _1 and _2, for identity, size, status, counters and assembly
 * date, along with little-endian byte helpers. CommonWord supplies status words, model names,
 * limits, a date format and error IDs. PSZMediaStatusLib converts between PSZMediaStatus and its
 * localized text from Main.SatelliteMessage. SetAssemblyDateFromBuffer turns each raw AssemblyDate
 * array into a DateTime; an invalid one is replaced with DefaultAssemblyDate and its bytes are
 * rewritten to match.
 */
using System;
using System.Collections.Generic;
using Sony.MemoryCardManagementUtility.ProUI;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using System.Management;
using System.Drawing;

namespace Sony.MemoryCardManagementUtility.PSZ.Main
{
    /// <summary>
    /// MSXMLのPSZ_SystemInformationをメモリ上に構成
    /// </summary>
    public class PSZSystemInformation
    {
        /// <summary>
        /// The fallback DateTime used when a stored assembly date cannot form a valid date.
        /// </summary>
        static DateTime DefaultAssemblyDate = new DateTime(2006, 1, 1, 0, 0, 0);

        #region Master Block Format Ver.6.0.0.0
        //【Ver.5.6.0.0】
        //during 0.xxxx.
        public string pid_1;//CardとSSD比較
        /// <summary>
        /// Every field in this region has a _2 twin below. The two sets are kept in the same shape
        /// and are filled and read the same way.
        /// </summary>
        public ulong totalsector_1;
        public int sectorsize_1;
        public string vid_1;//Ver.6.1.7.0追加        
        //Ver.5.8.0.0
        public string DiskModelName_1;
        /// <summary>
        /// Uses the enum from PSZMediaStatusLib; its text form comes from GetMediaStatusStr.
        /// </summary>
        public PSZMediaStatusLib.PSZMediaStatus DiskStatus_1;

        //【Ver.5.6.0.0】
        //during 0.xxxx.
        public string pid_2;//CardとSSD比較
        public ulong totalsector_2;
        public int sectorsize_2;
        public string vid_2;//Ver.6.1.7.0追加
        //Ver.5.8.0.0
        public string DiskModelName_2;
        public PSZMediaStatusLib.PSZMediaStatus DiskStatus_2;
        #endregion End of Format Ver.6.0.0.0

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PSZSystemInformation()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PSZSystemInformation(byte[] Data, uint Size = 2048, uint Offset = 0)
        {
        }

        /// <summary>
        /// AssemblyDateのByte[0]のUshortを変換します。
        /// </summary>
        /// <param name="x">バッファデータ(byte[]配列)から2バイトを取り出して、</param>
        /// <returns>Ushortに変換し、AssemblyDateの格納場所0と計算した値を返します。</returns>
        private byte UShortAssemblyDateByte0(ushort x)
        {
            // Returns the low byte of x. Together with UShortAssemblyDateByte1 it splits a value
            // little-endian, the inverse of ByteToUshort. For example, 0x1234 gives 0x34 here and
            // 0x12 from the Byte1 helper.
            return (byte)(x & 0xFF);
        }

        /// <summary>
        /// AssemblyDateのByte[1]のUshortを変換します。
        /// </summary>
        /// <param name="x">バッファデータ(byte[]配列)から2バイトを取り出して、</param>
        /// <returns>Ushortに変換し、AssemblyDateの格納場所1と計算した値を返します。</returns>
        private byte UShortAssemblyDateByte1(ushort x)
        {
            return (byte)(x >> 8);
        }

        /// <summary>
        /// AssemblyDateのバイナリをContent.AssemblyDateに格納されているDateTimeに変換します。
        /// </summary>
        private void SetAssemblyDateFromBuffer()
        {
            //大事なデータなので不正値だった場合は2006/01/01 00:00:00として処理を進めます
            try
            {
                // Reads this layout: bytes 2–3 hold the year, low byte first, then byte 4 month, 5
                // day, 6 hour, 7 minute and 8 second. DateTime throws on out-of-range parts, such
                // as month 0 or 13 or day 0. A too-short array throws as well, and either case
                // goes to the fallback below.
                this.AssemblyDateEx_1 = new DateTime(this.ByteToUshort(this.AssemblyDate_1[2], this.AssemblyDate_1[3]),
                                                       this.AssemblyDate_1[4], this.AssemblyDate_1[5],
                                                       this.AssemblyDate_1[6], this.AssemblyDate_1[7], this.AssemblyDate_1[8]);
            }
            catch (Exception e)
            {
                // Logs the raw bytes joined with commas, with the exception type as the second
                // argument.
                SxSDebugLog.WriteLine(
                "media assembly date is broken : " + String.Join(",", this.AssemblyDate_1),
                e.GetType().ToString());
                SxSDebugLog.WriteLine("modify assembly date to " + DefaultAssemblyDate.ToString());

                // The DateTime and the byte array are both reset, so a later write of
                // AssemblyDate_1 stores the same date. Bytes 0 and 1 get fixed values and bytes
                // 9–11 are zeroed.
                this.AssemblyDateEx_1 = DefaultAssemblyDate;
                this.AssemblyDate_1[0] = 0x01; /* year */
                this.AssemblyDate_1[1] = 0x18;
                // The year is split with the two helpers, so ByteToUshort(bytes[2], bytes[3])
                // returns it again.
                this.AssemblyDate_1[2] = this.UShortAssemblyDateByte0(
                    (ushort)this.AssemblyDateEx_1.Year);
                this.AssemblyDate_1[3] = this.UShortAssemblyDateByte1(
                    (ushort)this.AssemblyDateEx_1.Year);
                this.AssemblyDate_1[4] = (byte)this.AssemblyDateEx_1.Month;
                this.AssemblyDate_1[5] = (byte)this.AssemblyDateEx_1.Day;
                this.AssemblyDate_1[6] = (byte)this.AssemblyDateEx_1.Hour;
                this.AssemblyDate_1[7] = (byte)this.AssemblyDateEx_1.Minute;
                this.AssemblyDate_1[8] = (byte)this.AssemblyDateEx_1.Second;
                this.AssemblyDate_1[9] = 0x00; /* reserved */
                this.AssemblyDate_1[10] = 0x00; /* reserved */
                this.AssemblyDate_1[11] = 0x00; /* reserved */
            }

            // The second date is handled on its own, so a broken first date does not change it,
            // and the reverse.
            try
            {
                this.AssemblyDateEx_2 = new DateTime(this.ByteToUshort(this.AssemblyDate_2[2], this.AssemblyDate_2[3]),
                                                       this.AssemblyDate_2[4], this.AssemblyDate_2[5],
                                                       this.AssemblyDate_2[6], this.AssemblyDate_2[7], this.AssemblyDate_2[8]);
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine(
                "media assembly date is broken : " + String.Join(",", this.AssemblyDate_2),
                e.GetType().ToString());
                SxSDebugLog.WriteLine("modify assembly date to " + DefaultAssemblyDate.ToString());

                this.AssemblyDateEx_2 = DefaultAssemblyDate;
                this.AssemblyDate_2[0] = 0x01; /* year */
                this.AssemblyDate_2[1] = 0x18;
                this.AssemblyDate_2[2] = this.UShortAssemblyDateByte0(
                    (ushort)this.AssemblyDateEx_2.Year);
                this.AssemblyDate_2[3] = this.UShortAssemblyDateByte1(
                    (ushort)this.AssemblyDateEx_2.Year);
                this.AssemblyDate_2[4] = (byte)this.AssemblyDateEx_2.Month;
                this.AssemblyDate_2[5] = (byte)this.AssemblyDateEx_2.Day;
                this.AssemblyDate_2[6] = (byte)this.AssemblyDateEx_2.Hour;
                this.AssemblyDate_2[7] = (byte)this.AssemblyDateEx_2.Minute;
                this.AssemblyDate_2[8] = (byte)this.AssemblyDateEx_2.Second;
                this.AssemblyDate_2[9] = 0x00; /* reserved */
                this.AssemblyDate_2[10] = 0x00; /* reserved */
                this.AssemblyDate_2[11] = 0x00; /* reserved */
            }
        }

        // Master Block Format Ver.2.0.0
        public ushort Format { get; set; }                      // Format ID
        public byte[] Reserved1 { get; set; }                   // Reserved

        // Content

        /// <summary>
        /// 製造連番
        /// </summary>
        public ulong SerialNumber_1 { get; set; }

        public ulong SerialNumber_2 { get; set; }

        /// <summary>
        /// 生産年月日のバイナリ
        /// </summary>
        public byte[] AssemblyDate_1 { get; set; }
        public byte[] AssemblyDate_2 { get; set; }

        /// <summary>
        /// 生産年月日のバイナリを変換したDateTime
        /// </summary>
        public DateTime AssemblyDateEx_1
        {
            get;
            set;
        }

        /// <summary>
        /// 生産年月日のバイナリを変換したDateTime
        /// </summary>
        public DateTime AssemblyDateEx_2
        {
            get;
            set;
        }

        public string LifetimeStatus_1 { get; set; }// 寿命の判断

        public string LifetimeStatus_2 { get; set; }

        /// <summary>
        /// Gセンサーエラー回数
        /// </summary>
        public ulong GsenseErrorRate_1
        {
            get;
            set;
        }

        /// <summary>
        /// 完了後のアンマウント操作を行わずにメディアベイから引き抜いた回数
        /// </summary>
        public ulong UnsafeShutdownCount_1
        {
            get;
            set;
        }

        /// <summary>
        /// 前回の読み取りに成功した、Gセンサーエラー回数
        /// </summary>
        public ulong GsenseErrorRate_1_old
        {
            // Kept apart from GsenseErrorRate_1, so the value from the last successful read stays
            // available.
            get;
            set;
        }

        /// <summary>
        /// 前回の読み取りに成功した、完了後のアンマウント操作を行わずにメディアベイから引き抜いた回数
        /// </summary>
        public ulong UnsafeShutdownCount_1_old
        {
            get;
            set;
        }

        //【Ver.1.3L追加】【Ver.1.5L追加】
        /// <summary>
        /// RAID方式を格納
        /// </summary>
        public StorageIdentify.RAIDSetting raid_1
        {
            get;
            set;
        }

        public ulong GsenseErrorRate_2
        {
            get;
            set;
        }

        public ulong UnsafeShutdownCount_2
        {
            get;
            set;
        }

        /// <summary>
        /// _2 counterpart of GsenseErrorRate_1_old, kept the same way.
        /// </summary>
        public ulong GsenseErrorRate_2_old
        {
            get;
            set;
        }

        public ulong UnsafeShutdownCount_2_old
        {
            get;
            set;
        }

        public StorageIdentify.RAIDSetting raid_2
        {
            get;
            set;
        }

        public byte[] Reserved2 { get; set; }                   // Reserved

        // Manufacture Information
        public ushort PageSize { get; set; }                    // Page Size(Byte)
        public ushort PageGroupSize { get; set; }               // Page Group Size(Page)
        public uint EraseBlockSize { get; set; }                // Erase Block Size(Page)

        // Device Information
        public ulong TotalCapacity { get; set; }                // Total Capacity(Byte)
        public byte[] VenderName { get; set; }                  // Vender Name(ASCII)
        public byte[] DeviceName { get; set; }                  // Device Name(ASCII)
        public byte[] SubDeviceName { get; set; }               // SubDevice Name(Binary)
        public byte[] ModelNameReserved { get; set; }           // Model Name(ASCII)

        public byte[] Reserved3 { get; set; }                   // Reserved
        public byte SpeedClass { get; set; }                    // SpeedClass
        public byte AlternativeRate { get; set; }               // Alternative Rate
        public byte[] Reserved4 { get; set; }                   // Reserved

        //【Ver.1.2LChange】
        public string SerialNumberEx_1
        {
            get;
            set;
        }

        //【Ver.1.2LChange】
        public string SerialNumberEx_2
        {
            get;
            set;
        }

        public int cnt
        {
            get;
            set;
        }

        /// <summary>
        /// ２バイト変換
        /// </summary>
        /// <param name="A"></param>
        /// <param name="B"></param>
        /// <returns></returns>
        private ushort ByteToUshort(byte A, byte B)
        {
            // Little-endian: A is the low byte. For example, A=0x34 and B=0x12 give 0x1234. The
            // masks keep each byte in its own slot of the result.
            return (ushort)((A & 0x00ff) + ((B << 8) & 0xff00));
        }

        /// <summary>
        /// ４バイト変換
        /// </summary>
        /// <param name="A"></param>
        /// <param name="B"></param>
        /// <param name="C"></param>
        /// <param name="D"></param>
        /// <returns></returns>
        private uint ByteToUint(byte A, byte B, byte C, byte D)
        {
            // For example, A=0x78, B=0x56, C=0x34 and D=0x12 give 0x12345678. Because 0xff000000
            // is a uint, the D term is computed as long. A D of 0x80 or more therefore still
            // yields the right top byte after the final cast.
            return (uint)((A & 0x000000ff) + ((B << 8) & 0x0000ff00) + ((C << 16) & 0x00ff0000) + ((D << 24) & 0xff000000));
        }

        /// <summary>
        /// ８バイト変換
        /// </summary>
        /// <param name="A"></param>
        /// <param name="B"></param>
        /// <param name="C"></param>
        /// <param name="D"></param>
        /// <param name="E"></param>
        /// <param name="F"></param>
        /// <param name="G"></param>
        /// <param name="H"></param>
        /// <returns></returns>
        private ulong ByteToUint64(ulong A, ulong B, ulong C, ulong D, ulong E, ulong F, ulong G, ulong H)
        {
            // The parameters are ulong, so each mask keeps only the low byte of its argument once
            // shifted into place. A is the least significant and H the most. For example, H=0x01
            // with all others 0 gives 0x0100000000000000.
            return ((H << 56) & 0xff00000000000000) + ((G << 48) & 0x00ff000000000000) +
                   ((F << 40) & 0x0000ff0000000000) + ((E << 32) & 0x000000ff00000000) +
                   ((D << 24) & 0x00000000ff000000) + ((C << 16) & 0x0000000000ff0000) +
                   ((B << 8) & 0x000000000000ff00) + (A & 0x00000000000000ff);
        }
        //----------------------------------------------------------------------------------------------------

    }//end of Public class.



    /// <summary>
    /// This class contains common member.
    /// </summary>
    public class CommonWord
    {
        /// <summary>
        /// Fixed English status words, separate from the localized texts that PSZMediaStatusLib
        /// uses.
        /// </summary>
        public const string MEDIA_STAT_Good = "Good";
        public const string MEDIA_STAT_Warning = "Warning";
        public const string MEDIA_STAT_Bad = "Bad";
        public const string MEDIA_STAT_NotSupport = "NotSupport";

        public const string PSZ_S = "PSZ-S";
        public const string PSZ_H = "PSZ-H";
        public const string PSZ_SB = "PSZ-SB";
        public const string PSZ_HB = "PSZ-HB";
        public const string PSZ_RA = "PSZ-RA";
        public const string PSZ_HC = "PSZ-HC";
        public const string PSZ_SC = "PSZ-SC";

        public const string MINUTE_STR = "min";
        public const string STR_PERCENTAGE = "%";
        /// <summary>
        /// The life text at the limit, combining LIMIT_LIFE_TIME with STR_PERCENTAGE.
        /// </summary>
        public const string STR_LIFE_TIME_LIMIT_VALUE = "0%";

        public const int LIMIT_LIFE_TIME = 0;
        public const int LIMIT_LIFE_TIME_HEXA = 100;    //【Ver.1.4LChange】
        public const int MAX_VALUE_LIFE_TIME = 100;
        public const int MAX_LENGTH_MEDIANAME = 32;
        public const int MAX_LENGTH_COMMENT = 256;
        public const int MAX_LENGTH_FREECOLUMN_HEADER = 16;

        public const int MAX_LENGTH_FREECOLUMN = 32;

        /// <summary>
        /// A custom DateTime format with a two-digit year, month, day, 24-hour hour and minute.
        /// </summary>
        public const string REGIST_DATE_FORMAT = "yy/MM/dd HH:mm";

        public const string STR_NO_SUPPORT = "-";

        /// <summary>
        /// Error IDs are four-digit strings. The 9xxx range holds the application start, DLL read
        /// and fatal codes.
        /// </summary>
        public const string ID_ERR_MSG_DUPLEX_MEDIA_NAME = "0001";
        public const string ID_ERR_MSG_LIMIT_OVER_MEDIA_NAME = "0002";
        public const string ID_ERR_MSG_LIMIT_OVER_COMMENT = "0003";
        public const string ID_ERR_MSG_FAIL_TO_REGIST = "0004";
        public const string ID_ERR_MSG_FAIL_TO_EDIT = "0005";

        public const string ID_ERR_MSG_LIMIT_FREE_COLUMN_HEADER = "0006";
        public const string ID_ERR_MSG_LIMIT_FREE_COLUMN_VALUE = "0007";

        //【Ver.1.1LChange】
        public const string ID_ERR_MSG_FAIL_TO_START_APPLICATION = "9001";
        public const string ID_ERR_MSG_FAIL_TO_READ_DLL = "9002";

        /// <summary>
        /// MmcUiMessageTable uses this as the error number for every shutdown box shown by the
        /// process checker.
        /// </summary>
        public const string ID_ERR_MSG_FAITAL_ERROR = "9999";
    }

    /// <summary>
    /// PSZメディアの寿命状態
    /// </summary>
    public static class PSZMediaStatusLib
    {
        /// <summary>
        /// 文字列からPSZMediaStatusに変換する
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public static PSZMediaStatus GetMediaStatus(string status)
        {


            // Starts at NotSupport, so any text that matches none of the three messages, null
            // included, maps there. Each call fetches the satellite texts again and compares them
            // by exact string equality.
            PSZMediaStatus value = PSZMediaStatus.NotSupport;
            if (status == Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0043"))
            {
                value = PSZMediaStatus.Good;
            }
            else if (status == Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0044"))
            {
                value = PSZMediaStatus.Warning;
            }
            else if (status == Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0045"))
            {
                value = PSZMediaStatus.Bad;
            }

            return value;
        }

        /// <summary>
        /// PSZMediaStatusから文字列に変換する
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public static string GetMediaStatusStr(PSZMediaStatus status)
        {


            // Dic has a key for each of the four enum members. An integer cast to PSZMediaStatus
            // outside them throws KeyNotFoundException.
            return Dic[status];
        }

        /// <summary>
        /// PSZメディア状態の状態を表現する列挙体
        /// </summary>
        public enum PSZMediaStatus
        {
            /// <summary>
            /// リプレース推奨
            /// </summary>
            Bad,
            /// <summary>
            /// 寿命間近
            /// </summary>
            Warning,
            /// <summary>
            /// OK
            /// </summary>
            Good,
            /// <summary>
            /// メディアなし、正常化未完了、未対応
            /// </summary>
            NotSupport
        }
        /// <summary>
        /// enumから文字列へのディクト
        /// </summary>
        private static Dictionary<PSZMediaStatus, string> Dic =
            new Dictionary<PSZMediaStatus, string>()
            {
                {PSZMediaStatus.Good, Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0043")},
                {PSZMediaStatus.Warning, Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0044")},
                {PSZMediaStatus.Bad, Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0045")},
                {PSZMediaStatus.NotSupport, Main.SatelliteMessage.GetMessage("NormalMsg_01_FFFF_0000")}
            };

    }
}
