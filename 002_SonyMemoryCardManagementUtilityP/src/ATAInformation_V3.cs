/*
 * Holds the identification readings of a single card and merges a newer reading into an existing
 * one. Merge overwrites a property only when the new value is non-zero or non-null, so missing
 * readings never erase stored ones.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Sony.MemoryCardManagementUtility.PSZ.DataManagement
{
    public class ATAInformation_V3
    {
        #region Constant definition
        public const int SerialNumberMax = 16;
        public const int AssemblyDateMax = 12;
        public const int ModelNameMax = 64;
        public const int AlternativeRateMax = 2;
        public const int LifetimeStatusMax = 4;

        public const int LineSize = 103;
        #endregion

        /// <summary>
        /// Public fields that Merge never touches; only direct assignment sets them.
        /// </summary>
        public string pid;
        public UInt64 totalsector;
        public Int32 sectorsize;
        public string vid;
        public string DiskModelName;

        /// <summary>
        /// Gets/Sets the SerialNumber
        /// </summary>
        public UInt64 SerialNumber { get; set; }
        /// <summary>
        /// Gets/Sets the AssemblyDate.
        /// </summary>
        [System.ComponentModel.DataAnnotations.StringLength(AssemblyDateMax)]
        public String AssemblyDate { get; set; }
        /// <summary>
        /// Gets/Sets the ModelName.
        /// </summary>
        [System.ComponentModel.DataAnnotations.StringLength(ModelNameMax)]
        public String ModelName { get; set; }
        /// <summary>
        /// Gets/Sets the AlternativeRate.
        /// </summary>
        public Byte AlternativeRate { get; set; }
        /// <summary>
        /// Gets/Sets the LifetimeStatus.
        /// </summary>
        public UInt16 LifetimeStatus { get; set; }
        /// <summary>
        /// Gets/Sets the SerialNumberEx.
        /// </summary>
        public String SerialNumberEx { get; set; }


        /// <summary>
        /// Merge two data.
        /// </summary>
        public void Merge(ATAInformation_V3 NewData)
        {
            // Only five properties are merged; the public fields and SerialNumberEx keep their
            // values. A zero number or a null string means not supplied and keeps the current
            // value. For example, stored AlternativeRate 3 with new 0 stays 3.
            if (NewData.SerialNumber != 0x00)
                SerialNumber = NewData.SerialNumber;
            if (NewData.AssemblyDate != null)
                AssemblyDate = NewData.AssemblyDate;
            if (NewData.ModelName != null)
                ModelName = NewData.ModelName;
            if (NewData.AlternativeRate != 0x00)
                AlternativeRate = NewData.AlternativeRate;
            if (NewData.LifetimeStatus != 0x00)
                LifetimeStatus = NewData.LifetimeStatus;
        }
    }
}
