/*
 * Constants for identifying storage devices: vendor and product names paired with four-character
 * hex ID strings, RAID mode strings, series and RAID enums, and two capacity tables per series.
 * The constructor fills each table with byte thresholds computed as n × 10^9 and paired with model
 * strings. Each table ends with an entry that repeats its largest threshold under "Unknown".
 * RaidIsEnable reports false only for the "-" string used for both unsupported and unknown RAID.
 */
using System;



namespace Sony.MemoryCardManagementUtility.PSZ.Main
{
    public class StorageIdentify
    {
        public const string VendorID = "Sony";
        public const string VendorID_Value = "054C";
        public const string ProductID_1 = "PSZ-S";
        public const string ProductID_2 = "PSZ-H";
		public const string ProductID_3 = "PSZ-SB";
		public const string ProductID_4 = "PSZ-HB";
        public const string ProductID_5 = "PSZ-RA";
        public const string ProductID_6 = "PSZ-HC";
		public const string ProductID_7 = "PSZ-SC";
        public const string ProductID_1_Value = "087D";
        /// <summary>
        /// Several products share one ID value ("087D" for the first three, "0C4F" for the last
        /// two), so the ID string alone does not tell those products apart.
        /// </summary>
        public const string ProductID_2_Value = "087D";
        public const string ProductID_3_Value = "087D";
        public const string ProductID_4_Value = "0B78";
        public const string ProductID_5_Value = "0B89";
        public const string ProductID_6_Value = "0C4F";
        public const string ProductID_7_Value = "0C4F";

        private const string UnknwonString = "Unknown";

        protected const string RAID_JBOD = "JBOD";
        protected const string RAID_RAID_0 = "RAID 0";
        protected const string RAID_RAID_1 = "RAID 1";
        /// <summary>
        /// Unsupported and unknown share the same text, so RaidIsEnable cannot distinguish them.
        /// </summary>
        protected const string RAID_RAID_NotSupported = "-";
        protected const string RAID_RAID_UnKnown = "-";

        public enum StorageSeries
        {
            PSZ,
            TBox,
            Unknown,
        }

        /// <summary>
        /// Pairs a capacity threshold in bytes with a model string.
        /// </summary>
        protected class CapacityInfo
        {
            public UInt64 Capacity;
            public String Model;

            public CapacityInfo(UInt64 capacity, String model)
            {
                this.Capacity = capacity;
                this.Model = model;
            }
        }

        protected readonly CapacityInfo[] PSZCapacityList;
        protected readonly CapacityInfo[] TBoxCapacityList;

        static public bool RaidIsEnable(String value)
        {
            // Any other string, including "JBOD", "RAID 0", null or empty, returns true.
            if( value == RAID_RAID_NotSupported || value ==RAID_RAID_UnKnown )
            {
                return false;
            }

            return true;
        }

        protected const string CapacityUnknwon = "Unknown";

        public enum RAIDSetting
        {
            RAID0,
            RAID1,
            JBOD,
            NotSupported,
            Unknown
        };
    

        public StorageIdentify()
        {
			// Ascending thresholds. For example, 257 × 10^9 is 257,000,000,000 bytes; Math.Pow
			// returns a double that is cast to UInt64, which is exact for these values.
			this.PSZCapacityList = new CapacityInfo[]
			{
				new CapacityInfo( (UInt64)(257*Math.Pow(10, 9)) ,"25"),
				new CapacityInfo( (UInt64)(481*Math.Pow(10, 9)) ,"48"),
				new CapacityInfo( (UInt64)(501*Math.Pow(10, 9)) ,"50"),
				new CapacityInfo( (UInt64)(513*Math.Pow(10, 9)) ,"51"),
				new CapacityInfo( (UInt64)(751*Math.Pow(10, 9)) ,"75"),
				new CapacityInfo( (UInt64)(961*Math.Pow(10, 9)) ,"96"),
				new CapacityInfo( (UInt64)(1001*Math.Pow(10, 9)),"1T"),
				new CapacityInfo( (UInt64)(1501*Math.Pow(10, 9)),"1H"),
				new CapacityInfo( (UInt64)(2001*Math.Pow(10, 9)),"2T"),
				new CapacityInfo( (UInt64)(2501*Math.Pow(10, 9)),"2H"),
				new CapacityInfo( (UInt64)(3001*Math.Pow(10, 9)),"3T"),
				new CapacityInfo( (UInt64)(4001*Math.Pow(10, 9)),"4T"),
				new CapacityInfo( (UInt64)(5001*Math.Pow(10, 9)),"5T"),
				new CapacityInfo( (UInt64)(6010*Math.Pow(10, 9)),"6T"),
				new CapacityInfo( (UInt64)(7010*Math.Pow(10, 9)),"7T"),
				new CapacityInfo( (UInt64)(8010*Math.Pow(10, 9)),"8T"),
				new CapacityInfo( (UInt64)(8010*Math.Pow(10, 9)),UnknwonString)
			};

			// Same scheme as the PSZ table, with its own model strings, topping out at 10100 ×
			// 10^9 bytes.
			this.TBoxCapacityList = new CapacityInfo[]
			{
				new CapacityInfo( (UInt64)(2001*Math.Pow(10, 9)), "4T"),
				new CapacityInfo( (UInt64)(2501*Math.Pow(10, 9)), "5T"),
				new CapacityInfo( (UInt64)(3001*Math.Pow(10, 9)), "6T"),
				new CapacityInfo( (UInt64)(4001*Math.Pow(10, 9)), "8T"),
				new CapacityInfo( (UInt64)(5001*Math.Pow(10, 9)), "10"),
				new CapacityInfo( (UInt64)(6010*Math.Pow(10, 9)), "12"),
				new CapacityInfo( (UInt64)(7010*Math.Pow(10, 9)), "14"),
				new CapacityInfo( (UInt64)(8010*Math.Pow(10, 9)), "16"),
				new CapacityInfo( (UInt64)(9010*Math.Pow(10, 9)), "18"),
				new CapacityInfo( (UInt64)(10100*Math.Pow(10, 9)), "20"),
				new CapacityInfo( (UInt64)(10100*Math.Pow(10, 9)), UnknwonString)
			    };
        }

    }
}
