/*
 * Holds the merged attribute and threshold data for one S.M.A.R.T ID, with AttributeFlg and
 * ThresholdFlg recording which sources contributed. Assigning Raw stores a copy and recomputes
 * RawValue from the bytes assigned.
 */
using System;
using System.Linq;

namespace Sony.MemoryCardManagementUtility.PSZ.Main
{
    class RawSmartInfo
    {
        public byte Current;
        public byte Worst;
        private byte[] _Raw;
        public byte Threshold;
        public bool AttributeFlg;
        public bool ThresholdFlg;

        /// <summary>
        /// The constructor assigns through the Raw property, so RawValue is computed even for the
        /// initial bytes.
        /// </summary>
        public RawSmartInfo(byte current = 0, byte worst = 0, byte[] raw = null, bool attributeFlg = false, byte threshold = 0, bool thresholdFlg = false)
        {
            this.Current = current;
            this.Worst = worst;
            this.Raw = raw;
            this.AttributeFlg = attributeFlg;
            this.Threshold = threshold;
            this.ThresholdFlg = thresholdFlg;
        }

        /// <summary>
        /// Null or empty input clears Raw and sets RawValue to 0. Otherwise the bytes are summed
        /// little-endian: 10 27 00 00 00 00 gives 0x2710 = 10000.
        /// </summary>
        public byte[] Raw
        {
            get
            {
                return this._Raw;
            }
            set
            {
                if (value != null && value.Length > 0)
                {
                    this._Raw = new byte[value.Length];
                    Array.Copy(value, this._Raw, value.Length);
                    //Init value to unsigned long long = 0
                    RawValue = 0;
                    for (int iCtr = 0; iCtr < value.Length; iCtr++)
                    {
                        // Blindly shift staring from byte Raw[0] which is the least significant. The 48bit raw value is little endian
                        RawValue += (ulong)value[iCtr] << (8 * iCtr);
                    }
                }
                else
                {
                    RawValue = 0;
                    this._Raw = null;
                }
            }
        }

        /// <summary>
        /// Only the Raw setter writes this value, so it reflects the bytes last assigned.
        /// </summary>
        public ulong RawValue { get; private set; }
    }
}
