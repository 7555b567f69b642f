/*
 * Supplies HDD S.M.A.R.T grading limits and the Bad and Warning tests that use them. Limits come
 * either from built-in tables chosen by model-name prefix (GetList) or from a parsed JSON map
 * (GetThresholdList). Each becomes an HddSmartInfo holding optional V1 and V2 limits per attribute
 * ID. V1 compares the normalised percentage from GetValue1 with a lower bound, and V2 compares the
 * raw counter with an upper bound; a limit left null is not checked.
 */
using System;
using System.Collections.Generic;



using Sony.MemoryCardManagementUtility.Common;

namespace Sony.MemoryCardManagementUtility.PSZ.Main
{
    static class HddSmartUtil
    {
        /// <summary>
        /// V1 limits are percentages from GetValue1: below 20 is Bad, and below 40 is Warning.
        /// </summary>
        private const int V1_Bad_Value = 20;
        private const int V1_Warning_Value = 40;

        /// <summary>
        /// V2 limits compare RawValue using a strict greater-than. Bad and the generic Warning
        /// share one value, so with Type2 a raw value above it is reported as Bad before the
        /// Warning test runs.
        /// </summary>
        private const ulong V2_Bad_Value = (ulong)0x0010000000000000;
        private const ulong V2_Warning_Value = (ulong)0x0010000000000000;
        private const ulong V2_C5_Warning_Value = 100;
        private const ulong V2_C7_Warning_Value = 10000;

        /// <summary>
        /// One graded attribute. Any of the four limits may be null, and IsBad and IsWarning skip a
        /// null limit.
        /// </summary>
        public struct HddSmartInfo
        {
            public byte ID;
            public int? BadValue1;
            public int? WarningValue1;
            public ulong? BadValue2;
            public ulong? WarningValue2;

            public HddSmartInfo(byte id, int? badValue1 = null, ulong? badValue2 = null, int? warningValue1 = null, ulong? warningValue2 = null)
            {
                this.ID = id;
                this.BadValue1 = badValue1;
                this.BadValue2 = badValue2;
                this.WarningValue1 = warningValue1;
                this.WarningValue2 = warningValue2;
            }
        }

        private static string ModelName_ST500LM012 = "ST500LM012";
        private static string ModelName_ST1000LM024 = "ST1000LM024";
        private static string ModelName_ST2000LM003 = "ST2000LM003";
        private static string ModelName_ST2000DM001 = "ST2000DM001";
        private static string ModelName_ST3000DM001 = "ST3000DM001";

        /// <summary>
        /// Used for an empty model name: V1 tests only, on five IDs.
        /// </summary>
        private static HddSmartInfo[] HDDSmartIDInfosCommon = new HddSmartInfo[]
        {
            new HddSmartInfo(0x01, badValue1:V1_Bad_Value, warningValue1:V1_Warning_Value),
            new HddSmartInfo(0x04, badValue1:V1_Bad_Value, warningValue1:V1_Warning_Value),
            new HddSmartInfo(0x0C, badValue1:V1_Bad_Value, warningValue1:V1_Warning_Value),
            new HddSmartInfo(0xC5, badValue1:V1_Bad_Value, warningValue1:V1_Warning_Value),
            new HddSmartInfo(0xC7, badValue1:V1_Bad_Value, warningValue1:V1_Warning_Value),
        };

        /// <summary>
        /// Type1 models use V2 tests on 0xC5 and 0xC7, warning above 100 and 10000 respectively.
        /// </summary>
        private static HddSmartInfo[] HDDSmartIDInfosType1 = new HddSmartInfo[]
        {
            new HddSmartInfo((byte)0xC5, (int?)null, V2_Bad_Value, warningValue2: V2_C5_Warning_Value),
            new HddSmartInfo((byte)0xC7, (int?)null, V2_Bad_Value, warningValue2: V2_C7_Warning_Value),
        };

        private static HddSmartInfo[] HDDSmartIDInfosType2 = new HddSmartInfo[]
        {
            new HddSmartInfo((byte)0xC5, (int?)null, V2_Bad_Value, warningValue2: V2_Warning_Value),
            new HddSmartInfo((byte)0xC7, (int?)null, V2_Bad_Value, warningValue2: V2_Warning_Value),
        };

        /// <summary>
        /// Prefix-matches the model name against the constants above, testing Type1 before Type2.
        /// An unknown model returns an empty array, which leaves the caller's status unchanged. A
        /// null model name throws at StartsWith.
        /// </summary>
        public static HddSmartInfo[] GetList(string modelName)
        {
            if (modelName == string.Empty)
            {
                return HDDSmartIDInfosCommon;
            }
            if (modelName.StartsWith(ModelName_ST500LM012) ||
                modelName.StartsWith(ModelName_ST1000LM024) ||
                modelName.StartsWith(ModelName_ST2000LM003))
            {
                return HDDSmartIDInfosType1;
            }
            if (modelName.StartsWith(ModelName_ST2000DM001) ||
                modelName.StartsWith(ModelName_ST3000DM001))
            {
                return HDDSmartIDInfosType2;
            }
            return new HddSmartInfo[0];// no threshold hdd smart info
        }

        /// <summary>
        /// Picks the first key of all that is a prefix of model, in dictionary enumeration order.
        /// With no match the "Others" entry is used, and the indexer throws KeyNotFoundException if
        /// that entry is absent. Each key must be a hex attribute ID, and each value list needs at
        /// least two numbers, bad then warning. The first occurrence of an ID sets its V1 limits,
        /// and a later occurrence of the same ID sets its V2 limits. Example:
        /// [{"C5":[20,40]},{"C5":[0,100]}] gives C5 with Bad1 20, Warn1 40, Bad2 0 and Warn2 100.
        /// </summary>
        public static HddSmartInfo[] GetThresholdList(string model, Dictionary<string, List<Dictionary<string, List<long>>>> all)
        {
            List<HddSmartInfo> allThresholds = new List<HddSmartInfo>();
            List<Dictionary<string, List<long>>> oneModelThresholds = new List<Dictionary<string, List<long>>>();
            bool foundModel = false;
            foreach (string fmodel in all.Keys)
            {
                if (model.StartsWith(fmodel))
                {
                    foundModel = true;
                    oneModelThresholds = all[fmodel];
                    break;
                }
            }

            // use default thresholds
            if (!foundModel)
            {
                oneModelThresholds = all["Others"];
            }

            // to HddSmartInfo[]
            foreach (Dictionary<string, List<long>> singleThresholdd in oneModelThresholds)
            {
                foreach (KeyValuePair<string, List<long>> singleThresholddetail in singleThresholdd)
                {
                    // The first pair needs no lookup because the list is still empty; the else
                    // branch below does the same add when the ID is new.
                    if (allThresholds.Count == 0)
                    {
                        byte[] hexBytes = hexStringToBytes(singleThresholddetail.Key);
                        allThresholds.Add(new HddSmartInfo(id: hexBytes[0],
                            badValue1: (int?)singleThresholddetail.Value[0],
                            badValue2: (ulong?)null,
                            warningValue1: (int?)singleThresholddetail.Value[1],
                            warningValue2: (ulong?)null));
                    }
                    else
                    {
                        int hddArrIndex = 0;
                        // Matching compares the upper-cased key with the ID's two-digit hex form,
                        // so a key such as "5" would not match an existing 0x05 entry.
                        if (IsInThresholdArr(singleThresholddetail.Key, allThresholds, ref hddArrIndex))
                        {
                            HddSmartInfo updateInfo = allThresholds[hddArrIndex];
                            updateInfo.BadValue2 = (ulong?)singleThresholddetail.Value[0];
                            updateInfo.WarningValue2 = (ulong?)singleThresholddetail.Value[1];
                            allThresholds[hddArrIndex] = updateInfo;
                        }
                        else
                        {
                            byte[] hexBytes = hexStringToBytes(singleThresholddetail.Key);
                            allThresholds.Add(new HddSmartInfo(id: hexBytes[0],
                                badValue1: (int?)singleThresholddetail.Value[0],
                                badValue2: (ulong?)null,
                                warningValue1: (int?)singleThresholddetail.Value[1],
                                warningValue2: (ulong?)null));
                        }
                    }
                }
            }

            return allThresholds.ToArray();
        }

        /// <summary>
        /// Linear scan with no early exit, so with duplicate IDs the index ends on the last match.
        /// The index is left untouched when nothing matches.
        /// </summary>
        private static bool IsInThresholdArr(string id, List<HddSmartInfo> HDDSmartIDInfos, ref int index)
        {
            bool result = false;
            int cutSize = HDDSmartIDInfos.Count;
            for (int iCtr = 0; iCtr < cutSize; iCtr++)
            {
                string containKey = id.ToUpperInvariant();
                HddSmartInfo hs = HDDSmartIDInfos[iCtr];
                if (containKey.Equals(hs.ID.ToString("X2")))
                {
                    result = true;
                    index = iCtr;
                }
            }
            return result;
        }

        /// <summary>
        /// Parses pairs of hex digits after upper-casing and removing spaces. An odd trailing digit
        /// is dropped, so "C5" gives {0xC5} and "C" gives an empty array. Null or empty input
        /// returns null.
        /// </summary>
        private static byte[] hexStringToBytes(string hexString)
        {
            if (hexString == null || hexString.Equals(""))
            {
                return null;
            }
            hexString = hexString.ToUpperInvariant().Replace(" ", "");
            int length = hexString.Length / 2;
            char[] hexChars = hexString.ToCharArray();
            byte[] d = new byte[length];
            for (int i = 0; i < length; i++)
            {
                int pos = i * 2;
                d[i] = (byte)(charToByte(hexChars[pos]) << 4 | charToByte(hexChars[pos + 1]));
            }
            return d;
        }

        private static byte charToByte(char c)
        {
            return (byte)"0123456789ABCDEF".IndexOf(c);
        }

        /// <summary>
        /// Reports Bad when a V1 limit exists and the threshold byte is 100, when the V1 percentage
        /// is below BadValue1, or when the raw value exceeds BadValue2. Example with BadValue1 20:
        /// Worst 25 and Threshold 10 give 15/90*100 = 16, which is Bad.
        /// </summary>
        public static bool IsBad(RawSmartInfo raw, HddSmartInfo info)
        {
            bool result = false;

            if ((info.BadValue1.HasValue && 100 == GetThreshold(raw)) ||
                ((info.BadValue1.HasValue && GetValue1(raw) < info.BadValue1.Value) ||
                (info.BadValue2.HasValue && GetValue2(raw) > info.BadValue2.Value)))
            {
                SxSDebugLog.WriteLine("HDD S.M.A.R.T[Bad]:" + info.ID.ToString("X2") + " "
                    + raw.Current.ToString("X2") + " " + raw.Worst.ToString("X2") + " " + raw.Threshold.ToString("X2") + " " + raw.RawValue.ToString("X16") + "h" + " "
                    + (info.BadValue1.HasValue ? (GetValue1(raw).ToString("X4") + "/" + info.BadValue1.Value.ToString("X4")) : "-") + " "
                    + (info.BadValue2.HasValue ? (GetValue2(raw).ToString("X8") + "/" + info.BadValue2.Value.ToString("X8")) : "-")
                , "HDD S.M.A.R.T[Bad]:" + info.ID.ToString("X2") + " "
                        + raw.Current.ToString("X2") + " " + raw.Worst.ToString("X2") + " " + raw.Threshold.ToString("X2") + " " + raw.RawValue.ToString("X16") + "h");
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Applies the same comparisons as IsBad to the warning limits, but without the
        /// threshold-100 rule; callers test IsBad first.
        /// </summary>
        public static bool IsWarning(RawSmartInfo raw, HddSmartInfo info)
        {
            bool result = false;

            if ((info.WarningValue1.HasValue && GetValue1(raw) < info.WarningValue1.Value) ||
                (info.WarningValue2.HasValue && GetValue2(raw) > info.WarningValue2.Value))
            {
                SxSDebugLog.WriteLine("HDD S.M.A.R.T[Warning]:" + info.ID.ToString("X2") + " " + raw.Current.ToString("X2") + " " + raw.Worst.ToString("X2") + " " + raw.Threshold.ToString("X2") + " " + raw.RawValue.ToString("X16") + "h" + " "
                    + (info.WarningValue1.HasValue ? (GetValue1(raw).ToString("X4") + "/" + info.WarningValue1.Value.ToString("X4")) : "-") + " "
                    + (info.WarningValue2.HasValue ? (GetValue2(raw).ToString("X8") + "/" + info.WarningValue2.Value.ToString("X8")) : "-")
                , "HDD S.M.A.R.T[Warning]:" + info.ID.ToString("X2") + " "
                        + raw.Current.ToString("X2") + " " + raw.Worst.ToString("X2") + " " + raw.Threshold.ToString("X2") + " " + raw.RawValue.ToString("X16") + "h");
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Scales Worst to a truncated percentage, with Threshold mapping to 0 and 100 mapping to
        /// 100. For example, Worst 90 and Threshold 10 give 80/90*100 = 88. The byte subtraction
        /// promotes to int, so a Worst below Threshold gives a negative result. If the computation
        /// throws, int.MaxValue is returned, which passes every V1 limit.
        /// </summary>
        private static int GetValue1(RawSmartInfo info)
        {
            int result = int.MaxValue;
            try
            {
                result = (int)(((double)(info.Worst - info.Threshold) / (double)(100 - info.Threshold)) * 100.0);
            }
            catch (Exception e)
            {
                SxSDebugLog.WriteLine("V1 calculation failed:" + e.ToString());
            }
            return result;
        }

        private static ulong GetValue2(RawSmartInfo info)
        {
            return info.RawValue;
        }

        private static byte GetThreshold(RawSmartInfo info)
        {
            return info.Threshold;
        }
    }

}
