/*
 * Holds per-model S.M.A.R.T. attribute limits and tests a raw attribute reading against them.
 * GetSsdSmartInfos matches a disk model string to a table entry and returns that entry's attribute
 * list. IsBad and IsWarning then compare the first raw byte of a RawSmartInfo with one attribute's
 * optional limit, log a line when the limit is reached, and return true. Both model entries share
 * one attribute array, so they use identical limits.
 */
using System;
using System.Linq;

namespace Sony.MemoryCardManagementUtility.PSZ.Main
{
    /// <summary>
    /// SSD S.M.A.R.T.に関するユーティリティクラスです。
    /// </summary>
    static class SsdSmartUtil
    {
        /// <summary>
        /// Bad値
        /// </summary>
        private const byte Bad_Value = 0;

        /// <summary>
        /// 警告値
        /// </summary>
        private const byte Warning_Value = 5;

        /// <summary>
        /// The single attribute has bad limit 0 and warning limit 5, and both are compared against
        /// raw byte 0.
        /// </summary>
        static SsdSmartInfo[] PhisonSmartIDInfos = new[]
        {
            new SsdSmartInfo(0xE7, 0x00, 0x05)     // Percent lifetime remaining
        };

        /// <summary>
        /// Entries are checked in order and the first name contained in the model string wins. Both
        /// entries point to the same array, so any change to it applies to both models.
        /// </summary>
        static SsdSmartInfoEx[] SsdSmartInfoExs = new[]
        {
            new SsdSmartInfoEx("Phison", PhisonSmartIDInfos),           // PS5009
            new SsdSmartInfoEx("SONY", PhisonSmartIDInfos),             // PS5008
        };
        
        /// <summary>
        /// 確認すべきS.M.A.R.T.IDの情報を持つ構造体です。
        /// </summary>
        public struct SsdSmartInfo
        {
            /// <summary>
            /// ID
            /// </summary>
            public byte ID;
            
            /// <summary>
            /// Bad値1
            /// </summary>
            public byte? BadValue1;
            
            /// <summary>
            /// 警告値1
            /// </summary>
            public byte? WarningValue1;

            /// <summary>
            /// 初期化します。
            /// </summary>
            /// <param name="id">ID</param>
            /// <param name="badValue1">Bad値1</param>
            /// <param name="warningValue1">警告値1</param>
            public SsdSmartInfo(byte id, byte? badValue1 = null, byte? warningValue1 = null)
            {
                // A null limit means the matching check is skipped and always returns false.
                ID = id;
                BadValue1 = badValue1;
                WarningValue1 = warningValue1;
            }
        }

        /// <summary>
        /// SSD機種ごとのS.M.A.R.T.情報を保持する構造体です。
        /// </summary>
        public struct SsdSmartInfoEx
        {
            /// <summary> 
            /// SSD機種名 
            /// </summary> 
            public string ModelName;

            /// <summary>
            /// ID
            /// </summary>
            public SsdSmartInfo[] SmartInfo;

            /// <summary>
            /// 初期化します。
            /// </summary>
            /// <param name="modelName">機種名</param>
            /// <param name="smartInfo">監視対象のSSD S.M.A.R.T.情報</param>
            public SsdSmartInfoEx(string modelName, SsdSmartInfo[] smartInfo)
            {
                ModelName = modelName;
                SmartInfo = smartInfo;
            }
        }

        /// <summary>
        /// モデル名に合致するS.M.A.R.T.情報を取得する。
        /// </summary>
        /// <param name="modelName">モデル名</param>
        /// <returns>対象とするS.M.A.R.T.情報</returns>
        public static SsdSmartInfo[] GetSsdSmartInfos(string modelName)
        {
            // string.Contains is case-sensitive, so "SONY" matches but "sony" does not. A null
            // modelName throws. The returned array is the shared table itself, not a copy.
            foreach (SsdSmartInfoEx info in SsdSmartInfoExs)
            {
                if (modelName.Contains(info.ModelName))
                {
                    return info.SmartInfo;
                }
            }

            // リストに対象が見つからない場合はnullを返す
            return null;
        }

        /// <summary>
        ///  size1のBad値に満たない場合は、Bad判定とする。
        /// </summary>
        /// <param name="raw">Raw情報(rawInfo)</param>
        /// <param name="info">Bad判定対象の情報</param>
        /// <returns>Bad値に満たない場合はTrue。それ以外はFalse。</returns>
        public static bool IsBad(RawSmartInfo raw, SsdSmartInfo info)
        {
            bool ret = false;

            // A null raw, or a null Raw array, gives false without logging. An empty Raw array
            // would throw when Raw[0] is read.
            if ((raw != null) && (raw.Raw != null))
            {
                // The bad limit is inclusive: with BadValue1 = 0, a Raw[0] of 0 counts as bad and
                // 1 does not.
                if (info.BadValue1 != null)
                {
                    // size1がBad値に満たない場合はBad判定
                    if (raw.Raw[0] <= (byte)info.BadValue1.Value)
                    {
                        // Two strings go to the log. The first adds the raw value and the limit to
                        // the shared prefix of attribute ID, current, worst, threshold and raw
                        // value.
                        SxSDebugLog.WriteLine("SSD S.M.A.R.T[Bad]:" + info.ID.ToString("X2")
                                                + " " + raw.Current.ToString("X2")
                                                + " " + raw.Worst.ToString("X2")
                                                + " " + raw.Threshold.ToString("X2")
                                                + " " + raw.RawValue.ToString("X16") + "h"
                                                + " " + raw.RawValue.ToString("X16") + "/" + info.BadValue1.Value.ToString("X4"),
                                                "SSD S.M.A.R.T[Bad]:" + info.ID.ToString("X2")
                                                + " " + raw.Current.ToString("X2")
                                                + " " + raw.Worst.ToString("X2")
                                                + " " + raw.Threshold.ToString("X2")
                                                + " " + raw.RawValue.ToString("X16") + "h"
                                               );
                        ret = true;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// size1の警告値よりが小さい場合は警告判定とする。
        /// </summary>
        /// <param name="raw">Raw情報(rawInfo)</param>
        /// <param name="info">警告判定対象の情報</param>
        /// <returns>警告値より小さい場合はTrue。それ以外はFalse。</returns>
        public static bool IsWarning(RawSmartInfo raw, SsdSmartInfo info)
        {
            bool ret = false;

            if ((raw != null) && (raw.Raw != null))
            {
                if (info.WarningValue1 != null)
                {
                    // Only the first raw byte is compared; the 64-bit RawValue appears in the log
                    // only.
                    byte size1 = raw.Raw[0];
                    // The byte is compared with a lifted int? limit, inclusively. With a limit of
                    // 5, a byte of 5 is a warning and 6 is not. A byte of 0 therefore returns true
                    // from both IsWarning and IsBad.
                    int? Warning1 = (int?)info.WarningValue1.Value;

                    // size1と警告値を比較
                    if (size1 <= Warning1)
                    {
                        SxSDebugLog.WriteLine("SSD S.M.A.R.T[Warning]:" + info.ID.ToString("X2")
                                                + " " + raw.Current.ToString("X2")
                                                + " " + raw.Worst.ToString("X2")
                                                + " " + raw.Threshold.ToString("X2")
                                                + " " + raw.RawValue.ToString("X16") + "h"
                                                + " " + raw.RawValue.ToString("X16") + "/" + info.WarningValue1.Value.ToString("X4"),
                                                "SSD S.M.A.R.T[Warning]:" + info.ID.ToString("X2")
                                                + " " + raw.Current.ToString("X2")
                                                + " " + raw.Worst.ToString("X2")
                                                + " " + raw.Threshold.ToString("X2")
                                                + " " + (raw.RawValue.ToString() != null ? raw.RawValue.ToString("X16") + "h" : "null")
                                            );

                        ret = true;
                    }
                }
            }

            return ret;
        }
    }
}
