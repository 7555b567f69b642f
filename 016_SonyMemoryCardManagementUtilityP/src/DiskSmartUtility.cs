/*
 * Wraps one drive's S.M.A.R.T attribute and threshold records and turns them into a single
 * PSZMediaStatus health verdict. The constructor copies the attribute and threshold arrays into
 * private lists. Each read of State merges those lists by attribute ID into RawSmartInfo entries
 * and then grades them, through SsdSmartUtil for SSDs or through HddSmartUtil limits loaded from a
 * JSON file for other drives. Grading keeps the worst result seen: Bad outranks Warning, Warning
 * outranks Good, and NotSupport remains when no limits apply. BFRawValue and C0RawValue separately
 * expose the little-endian raw counters of attributes 0xBF and 0xC0 for non-SSD drives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.IO;
using System.Windows.Controls;
using System.Windows.Threading;

using Sony.PSFUtilWrapper;

using static Sony.MemoryCardManagementUtility.PSZ.Main.PSZMediaStatusLib;


using SMem = Sony.MemoryCardManagementUtility.PSZ.Main;

namespace Sony.MemoryCardManagementUtility.PSZ.Main
{
    internal class DiskSmartUtility
    {
        /// <summary>
        /// Holds one attribute record by value. The six-argument constructor reads flags[0..1] and
        /// raw[0..5], so shorter source arrays throw IndexOutOfRangeException.
        /// </summary>
        private class DiskSmartAttribute
        {
            /// <summary>
            /// __SmartAttribute structの要素ごとの配列データ長定義
            /// </summary>
            private const int FlagsLength = 2;
            private const int RawLength = 6;

            public byte ID;
            public byte[] Flags;
            public byte Current;
            public byte Worst;
            public byte[] Raw;
            public byte Reserved;

            /// <summary>
            /// コンストラクタ.
            /// </summary>
            public DiskSmartAttribute()
            {
                // Arrays are allocated even for an empty record, so an all-zero attribute still
                // has a six-byte Raw.
                this.Flags = new byte[FlagsLength];
                this.Raw = new byte[RawLength];

                this.ID = 0;
                this.Flags[0] = 0;
                this.Flags[1] = 0;
                this.Current = 0;
                this.Worst = 0;

                this.Raw[0] = 0;
                this.Raw[1] = 0;
                this.Raw[2] = 0;
                this.Raw[3] = 0;
                this.Raw[4] = 0;
                this.Raw[5] = 0;

                this.Reserved = 0;
            }

            /// <summary>
            /// コンストラクタ.
            /// </summary>
            public DiskSmartAttribute(byte id, byte[] flags, byte current, byte worst, byte[] raw, byte reserved)
            {
                this.Flags = new byte[sizeof(byte) * 6];
                this.Raw = new byte[RawLength];

                this.ID = id;
                this.Flags[0] = flags[0];
                this.Flags[1] = flags[1];
                this.Current = current;
                this.Worst = worst;
                this.Raw[0] = raw[0];
                this.Raw[1] = raw[1];
                this.Raw[2] = raw[2];
                this.Raw[3] = raw[3];
                this.Raw[4] = raw[4];
                this.Raw[5] = raw[5];

                this.Reserved = reserved;
            }

            /// <summary>
            /// Factory equivalent to the six-argument constructor. That constructor copies element
            /// by element, so later changes to the struct's arrays do not reach this record.
            /// </summary>
            public static DiskSmartAttribute Get(__SmartAttribute smart)
            {
                return new DiskSmartAttribute(smart.Id, smart.Flags, smart.Current, smart.Worst, smart.Raw, smart.Reserved);
            }
        }

        /// <summary>
        /// Holds one threshold record by value. The three-argument constructor reads
        /// reserved[0..9], so the source array needs at least ten elements.
        /// </summary>
        private class DiskSmartThreshold
        {
            /// <summary>
            /// __SmartAttribute structの要素ごとの配列データ長定義
            /// </summary>
            private const int ReservedLength = 10;

            public byte ID;
            public byte Threshold;
            public byte[] Reserved;

            /// <summary>
            /// コンストラクタ.
            /// </summary>
            public DiskSmartThreshold()
            {
                this.Reserved = new byte[ReservedLength];
                this.ID = 0;
                this.Threshold = 0;
                this.Reserved[0] = 0;
                this.Reserved[1] = 0;
                this.Reserved[2] = 0;
                this.Reserved[3] = 0;
                this.Reserved[4] = 0;
                this.Reserved[5] = 0;
                this.Reserved[6] = 0;
                this.Reserved[7] = 0;
                this.Reserved[8] = 0;
                this.Reserved[9] = 0;
            }

            /// <summary>
            /// コンストラクタ.
            /// </summary>
            public DiskSmartThreshold(byte id, byte threshold, byte[] reserved)
            {
                this.Reserved = new byte[ReservedLength];
                this.ID = id;
                this.Threshold = threshold;
                this.Reserved[0] = reserved[0];
                this.Reserved[1] = reserved[1];
                this.Reserved[2] = reserved[2];
                this.Reserved[3] = reserved[3];
                this.Reserved[4] = reserved[4];
                this.Reserved[5] = reserved[5];
                this.Reserved[6] = reserved[6];
                this.Reserved[7] = reserved[7];
                this.Reserved[8] = reserved[8];
                this.Reserved[9] = reserved[9];
            }

            /// <summary>
            /// Factory mirroring the three-argument constructor; the Reserved bytes are copied into
            /// a fresh array.
            /// </summary>
            public static DiskSmartThreshold Get(__SmartThreshold threshold)
            {
                return new DiskSmartThreshold(threshold.Id, threshold.Threshold, threshold.Reserved);
            }
        }

        /// <summary>
        /// Selects the grading path in Check, and makes both raw-value properties return their
        /// default.
        /// </summary>
        private bool IsSSD = false;
        /// <summary>
        /// Model string used to pick per-model limits; it is prefix-matched against model keys in
        /// HddSmartUtil.
        /// </summary>
        private string ModelName = string.Empty;
        /// <summary>
        /// Filled once in the constructor; each State read rebuilds its ID lookup from these two
        /// lists.
        /// </summary>
        private List<DiskSmartAttribute> AttributeInfos = new List<DiskSmartAttribute>();
        private List<DiskSmartThreshold> ThresholdInfos = new List<DiskSmartThreshold>();

        /// <summary>
        /// Both arrays must be non-null, because foreach over null throws. Every element is copied,
        /// so later changes to the caller's arrays do not affect this instance. Duplicate IDs are
        /// kept here and resolved later in GetAttributeValue and GetThresholdValue.
        /// </summary>
        public DiskSmartUtility(string modelName, __SmartAttribute[] attributes, __SmartThreshold[] thresholds, bool ssd)
        {
            this.ModelName = modelName;
            foreach (__SmartAttribute attribute in attributes)
            {
                this.AttributeInfos.Add(new DiskSmartAttribute(attribute.Id, attribute.Flags, attribute.Current, attribute.Worst, attribute.Raw, attribute.Reserved));
            }
            foreach (__SmartThreshold threshold in thresholds)
            {
                this.ThresholdInfos.Add(new DiskSmartThreshold(threshold.Id, threshold.Threshold, threshold.Reserved));
            }
            this.IsSSD = ssd;
        }

        /// <summary>
        /// Runs the whole merge-and-grade pass on every read; for HDDs that includes reading the
        /// JSON file, so repeated reads repeat that work.
        /// </summary>
        public PSZMediaStatus State
        {
            get
            {
                return Check();
            }
        }

        /// <summary>
        /// Combines the Raw bytes of attribute 0xBF little-endian, with Raw[0] lowest: bytes 05 01
        /// 00 00 00 00 give 0x0105 = 261. For SSDs, or when no 0xBF attribute has raw bytes, the
        /// preset default is returned unchanged. If 0xBF appears more than once, the last one wins,
        /// because raw is reset to 0 for each match.
        /// </summary>
        public ulong BFRawValue
        {
            get
            {
                ulong raw = 0x0010000000000000;
                if (this.IsSSD) // SSD
                {
                    return raw;
                }
                foreach (var attribute in this.AttributeInfos)
                {
                    if (attribute.ID == 0xBF)
                    {
                        if (attribute.Raw != null && attribute.Raw.Length > 0)
                        {
                            raw = 0;
                            for (int iCtr = 0; iCtr < attribute.Raw.Length; iCtr++)
                            {
                                raw += (ulong)attribute.Raw[iCtr] << (8 * iCtr);
                            }
                        }
                    }
                }

                return raw;
            }
        }

        /// <summary>
        /// Same computation as BFRawValue, applied to attribute 0xC0, with the same default for
        /// SSDs and for a missing or empty attribute.
        /// </summary>
        public ulong C0RawValue
        {
            get
            {
                ulong raw = 0x0010000000000000;
                if (this.IsSSD) // SSD
                {
                    return raw;
                }
                foreach (var attribute in this.AttributeInfos)
                {
                    if (attribute.ID == 0xC0)
                    {
                        if (attribute.Raw != null && attribute.Raw.Length > 0)
                        {
                            raw = 0;
                            for (int iCtr = 0; iCtr < attribute.Raw.Length; iCtr++)
                            {
                                raw += (ulong)attribute.Raw[iCtr] << (8 * iCtr);
                            }
                        }
                    }
                }

                return raw;
            }
        }

        #region DiskSmart Check

        /// <summary>
        /// Builds the merged ID lookup first, then hands it to the SSD or HDD grader; both graders
        /// start from NotSupport.
        /// </summary>
        private PSZMediaStatus Check()
        {
            PSZMediaStatus result = PSZMediaStatus.NotSupport;

            var values = GetCheckValue();
            if (IsSSD)
            {
                result = CheckForSSD(values);
            }
            else
            {
                result = CheckForHDDByJson(values);
            }

            return result;
        }

        /// <summary>
        /// Attributes must be merged before thresholds. GetAttributeValue only updates Current and
        /// Worst on an existing entry, so reversing the calls would leave Raw null and RawValue 0
        /// for every ID that has a threshold.
        /// </summary>
        private Dictionary<byte, RawSmartInfo> GetCheckValue()
        {
            Dictionary<byte, RawSmartInfo> values = new Dictionary<byte, RawSmartInfo>();

            GetAttributeValue(this.AttributeInfos, values);
            GetThresholdValue(this.ThresholdInfos, values);

            return values;
        }

        /// <summary>
        /// The first record for an ID creates the entry with its raw bytes and with AttributeFlg
        /// set. A later duplicate ID overwrites only Current and Worst, so Raw and RawValue keep
        /// the first record's bytes.
        /// </summary>
        private void GetAttributeValue(List<DiskSmartAttribute> attributes, Dictionary<byte, RawSmartInfo> values)
        {
            foreach (var attribute in attributes)
            {
                if (!values.ContainsKey(attribute.ID))
                {
                    values.Add(attribute.ID, new RawSmartInfo(attribute.Current, attribute.Worst, attribute.Raw, true));
                }
                else
                {
                    var value = values[attribute.ID];
                    value.Current = attribute.Current;
                    value.Worst = attribute.Worst;
                    values[attribute.ID] = value;
                }
            }
        }

        /// <summary>
        /// An ID with a threshold but no attribute gets an entry with Current, Worst and RawValue
        /// all 0 and AttributeFlg false. Otherwise Threshold and ThresholdFlg are added to the
        /// existing entry. For a duplicate threshold ID, the last value wins.
        /// </summary>
        private void GetThresholdValue(List<DiskSmartThreshold> thresholds, Dictionary<byte, RawSmartInfo> values)
        {
            foreach (var threshold in thresholds)
            {
                if (!values.ContainsKey(threshold.ID))
                {
                    values.Add(threshold.ID, new RawSmartInfo(0, 0, null, false, threshold.Threshold, true));
                }
                else
                {
                    var value = values[threshold.ID];
                    value.Threshold = threshold.Threshold;
                    value.ThresholdFlg = true;
                    values[threshold.ID] = value;
                }
            }
        }

        /// <summary>
        /// Grades SSDs against the per-model list from SsdSmartUtil. A null list, or any listed ID
        /// missing from the drive's data, gives Bad without checking the rest.
        /// </summary>
        private PSZMediaStatus CheckForSSD(Dictionary<byte, RawSmartInfo> values)
        {
            PSZMediaStatus result = PSZMediaStatus.NotSupport;

            bool continueCheck = true;
            var InfoAll = SsdSmartUtil.GetSsdSmartInfos(ModelName);
            if (null == InfoAll)
            {
                result = PSZMediaStatus.Bad;
                return result;
            }
            foreach (var info in InfoAll)
            {
                if (!values.ContainsKey(info.ID))
                {
                    continueCheck = false;
                    SxSDebugLog.WriteLine("SSD S.M.A.R.T ID not found: " + info.ID.ToString(), "SSD S.M.A.R.T ID not found: " + info.ID.ToString());
                    break;
                }
            }
            if (continueCheck)
            {
                // Status only escalates: a Bad from any ID sticks, Warning replaces only
                // NotSupport or Good, and Good replaces only NotSupport. An empty list leaves
                // NotSupport.
                foreach (var info in InfoAll)
                {
                    if (SsdSmartUtil.IsBad(values[info.ID], info))
                    {
                        result = PSZMediaStatus.Bad;
                    }
                    else if (SsdSmartUtil.IsWarning(values[info.ID], info))
                    {
                        if ((PSZMediaStatus.Bad != result))
                        {
                            result = PSZMediaStatus.Warning;
                        }
                    }
                    else
                    {
                        if ((PSZMediaStatus.Warning != result) && (PSZMediaStatus.Bad != result))
                        {
                            result = PSZMediaStatus.Good;
                        }
                        SxSDebugLog.WriteLine("SSD S.M.A.R.T[Good]:" + info.ID.ToString("X2") + " "
                            + values[info.ID].Current.ToString("X2") + " "
                            + values[info.ID].Worst.ToString("X2") + " "
                            + values[info.ID].Threshold.ToString("X2") + " "
                            + values[info.ID].RawValue.ToString("X16") + "h"
                            );
                    }
                }
            }
            else
            {
                result = PSZMediaStatus.Bad;
            }

            return result;
        }

        /// <summary>
        /// Grades HDDs against the built-in tables, first the common list from
        /// GetList(string.Empty) and then the model-specific list. The running result is passed
        /// between the two passes, so the worse status survives. A model with no table yields an
        /// empty second list, which leaves the first pass's result as it was.
        /// </summary>
        private PSZMediaStatus CheckForHDD(Dictionary<byte, RawSmartInfo> values)
        {
            PSZMediaStatus result = PSZMediaStatus.NotSupport;
            var tmpIDs = HddSmartUtil.GetList(string.Empty);
            result = CheckForHDD(values, tmpIDs, result);

            var IDs = HddSmartUtil.GetList(ModelName);
            result = CheckForHDD(values, IDs, result);
            return result;
        }

        /// <summary>
        /// Loads per-model limits from mmu_1.json in the application base directory. If the file is
        /// absent, or GetJsonContent returns null, the result stays NotSupport. Otherwise
        /// HddSmartUtil.GetThresholdList picks the model's entries and CheckForHDD grades them.
        /// </summary>
        private PSZMediaStatus CheckForHDDByJson(Dictionary<byte, RawSmartInfo> values)
        {
            PSZMediaStatus result = PSZMediaStatus.NotSupport;

            StringBuilder jsonPath = new StringBuilder(AppDomain.CurrentDomain.BaseDirectory.ToString()).Append("mmu_1.json");
            if (File.Exists(jsonPath.ToString()))
            {
                FileStream fs = new FileStream(jsonPath.ToString(), FileMode.Open, FileAccess.Read);
                StreamReader sr = new StreamReader(fs);
                string jsonStr = sr.ReadToEnd();
                sr.Close();
                fs.Close();

                var allThresholds = Sony.MemoryCardManagementUtility.Common.JsonSerializer.GetJsonContent(jsonStr);
                if (allThresholds != null)
                {
                    var IDs = HddSmartUtil.GetThresholdList(ModelName, allThresholds);
                    result = CheckForHDD(values, IDs, result);
                }
            }
            return result;
        }

        /// <summary>
        /// Shared HDD grader. Any listed ID absent from the drive's data makes the result Bad
        /// without evaluating the rest. Otherwise each ID is tested for Bad, then Warning, and the
        /// incoming result is only ever escalated, so an empty list returns it unchanged.
        /// </summary>
        private PSZMediaStatus CheckForHDD(Dictionary<byte, RawSmartInfo> values, HddSmartUtil.HddSmartInfo[] ids, PSZMediaStatus result)
        {
            bool continueCheck = true;
            foreach (var id in ids)
            {
                if (!values.ContainsKey(id.ID))
                {
                    continueCheck = false;
                    SxSDebugLog.WriteLine("HDD S.M.A.R.T ID not found: " + id.ID.ToString(), "HDD S.M.A.R.T ID not found: " + id.ID.ToString());
                    break;
                }
            }
            if (continueCheck)
            {
                foreach (var id in ids)
                {
                    // IsBad is tested before IsWarning, so an ID that meets both conditions is
                    // counted as Bad only.
                    if (HddSmartUtil.IsBad(values[id.ID], id))
                    {
                        result = PSZMediaStatus.Bad;
                    }
                    else if (HddSmartUtil.IsWarning(values[id.ID], id))
                    {
                        if ((PSZMediaStatus.Bad != result))
                        {
                            result = PSZMediaStatus.Warning;
                        }
                    }
                    else
                    {
                        if ((PSZMediaStatus.Warning != result) && (PSZMediaStatus.Bad != result))
                        {
                            result = PSZMediaStatus.Good;
                        }
                        // Good entries are logged here; HddSmartUtil.IsBad and IsWarning write
                        // their own log lines.
                        SxSDebugLog.WriteLine("HDD S.M.A.R.T[Good]:" + id.ID.ToString("X2") + " "
                            + values[id.ID].Current.ToString("X2") + " "
                            + values[id.ID].Worst.ToString("X2") + " "
                            + values[id.ID].Threshold.ToString("X2") + " "
                            + values[id.ID].RawValue.ToString("X16") + "h"
                            );
                    }
                }
            }
            else
            {
                result = PSZMediaStatus.Bad;
            }

            return result;
        }

        #endregion
    }
}
