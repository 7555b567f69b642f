/*
 * Holds identification and health readings for two card slots and lets callers combine or
 * duplicate those readings. Each slot has a group of public fields under the NVMe region and a
 * group of properties under its slot region. Merge overlays a newer reading onto this one field by
 * field. It keeps the current value wherever the newer one is zero or null, so a partial reading
 * can refresh an existing record without erasing it. The copy constructor instead duplicates every
 * field of both slots, including those Merge skips.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Sony.MemoryCardManagementUtility.PSZ.DataManagement
{
    /// <summary>
    /// Define the data structure of ATA Information.
    /// </summary>
    public class ATAInformation
    {
        #region Constant definition
        /// <summary>
        /// Per-field widths. Within this class only DiskModelNameMax, AssemblyDateMax and
        /// ModelNameMax appear, as StringLength arguments.
        /// </summary>
        public const int SerialNumberMax = 16;
        public const int AssemblyDateMax = 12;
        public const int ModelNameMax = 64;
        public const int AlternativeRateMax = 2;
        public const int LifetimeStatusMax = 4;
        public const int GsenseErrorRateMax = 16;
        public const int UnsafeShutdownCountMax = 16;

        public const int PIDMax = 8;
        public const int TotalSectorMax = 16;
        public const int SectorSizeMax = 8;
        public const int VIDMax = 4;
        public const int DiskModelNameMax = 40;

        /// <summary>
        /// Equals the two private halves below: 247 + 247 = 494.
        /// </summary>
        public const int LineSize = 494;

        private const int LineSize_1 = 247;

        private const int LineSize_2 = 247;
        #endregion
        #region NVMe
        /// <summary>
        /// Slot 1 fields of the NVMe region are public fields, not properties, and Merge never
        /// touches them. Only direct assignment or the copy constructor sets them.
        /// </summary>
        public string pid_1;
        public UInt64 totalsector_1;
        public Int32 sectorsize_1;
        public string vid_1;
        /// <summary>
        /// StringLength is metadata read by DataAnnotations validators; a plain assignment of a
        /// longer string is not rejected.
        /// </summary>
        [System.ComponentModel.DataAnnotations.StringLength(DiskModelNameMax)]
        public string DiskModelName_1;
        public string pid_2;
        public UInt64 totalsector_2;
        public Int32 sectorsize_2;
        public string vid_2;
        [System.ComponentModel.DataAnnotations.StringLength(DiskModelNameMax)]
        public string DiskModelName_2;
        #endregion

        #region  slot1

        /// <summary>
        /// Merge treats 0 here as no value and keeps the existing serial number.
        /// </summary>
        public UInt64 SerialNumber_1 { get; set; }

        [System.ComponentModel.DataAnnotations.StringLength(AssemblyDateMax)]
        public String AssemblyDate_1 { get; set; }

        [System.ComponentModel.DataAnnotations.StringLength(ModelNameMax)]
        public String ModelName_1 { get; set; }

        public Byte AlternativeRate_1 { get; set; }
        public UInt16 LifetimeStatus_1 { get; set; }
        /// <summary>
        /// Nullable readings use null as no value. Merge keeps the current value on null but does
        /// copy an explicit 0, unlike the non-nullable properties above, where 0 is skipped.
        /// </summary>
        public UInt64? GsenseErrorRate_1 { get; set; }
        public UInt64? UnsafeShutdownCount_1 { get; set; }
        /// <summary>
        /// The _old variants are merged and copied independently of the current readings; nothing
        /// in this class moves a current value into its _old property.
        /// </summary>
        public UInt64? GsenseErrorRate_1_old { get; set; }
        public UInt64? UnsafeShutdownCount_1_old { get; set; }

        /// <summary>
        /// Merge does not carry this over; only the copy constructor does.
        /// </summary>
        public String SerialNumberEx_1 { get; set; }

        #endregion
        #region slot2
        public UInt64 SerialNumber_2 { get; set; }

        [System.ComponentModel.DataAnnotations.StringLength(AssemblyDateMax)]
        public String AssemblyDate_2 { get; set; }

        [System.ComponentModel.DataAnnotations.StringLength(ModelNameMax)]
        public String ModelName_2 { get; set; }

        public Byte AlternativeRate_2 { get; set; }
        public UInt16 LifetimeStatus_2 { get; set; }
        public UInt64? GsenseErrorRate_2 { get; set; }
        public UInt64? UnsafeShutdownCount_2 { get; set; }
        public UInt64? GsenseErrorRate_2_old { get; set; }
        public UInt64? UnsafeShutdownCount_2_old { get; set; }

        public String SerialNumberEx_2 { get; set; }
        #endregion

        /// <summary>
        /// Merge two data.
        /// </summary>
        public void Merge(ATAInformation NewData)
        {
            // Example: with this.SerialNumber_1 = 5, NewData.SerialNumber_1 = 0 leaves 5, while
            // NewData.SerialNumber_1 = 7 makes it 7. Because zero and null mean not supplied,
            // Merge can never clear a field back to zero or null.
            if (NewData.SerialNumber_1 != 0x00)
                SerialNumber_1 = NewData.SerialNumber_1;
            if (NewData.AssemblyDate_1 != null)
                AssemblyDate_1 = NewData.AssemblyDate_1;
            if (NewData.ModelName_1 != null)
                ModelName_1 = NewData.ModelName_1;
            if (NewData.AlternativeRate_1 != 0x00)
                AlternativeRate_1 = NewData.AlternativeRate_1;
            if (NewData.LifetimeStatus_1 != 0x00)
                LifetimeStatus_1 = NewData.LifetimeStatus_1;
            if (NewData.GsenseErrorRate_1 != null)
            {
                if (NewData.GsenseErrorRate_1 != null)
                {
                    GsenseErrorRate_1 = NewData.GsenseErrorRate_1;
                }
            }
            if (NewData.UnsafeShutdownCount_1 != null)
            {
                if (NewData.UnsafeShutdownCount_1 != null)
                {
                    UnsafeShutdownCount_1 = NewData.UnsafeShutdownCount_1;
                }
            }
            if (NewData.GsenseErrorRate_1_old != null)
            {
                if (NewData.GsenseErrorRate_1_old != null)
                {
                    GsenseErrorRate_1_old = NewData.GsenseErrorRate_1_old;
                }
            }
            if (NewData.UnsafeShutdownCount_1_old != null)
            {
                if (NewData.UnsafeShutdownCount_1_old != null)
                {
                    UnsafeShutdownCount_1_old = NewData.UnsafeShutdownCount_1_old;
                }
            }
            // Slot 2 follows the same rules as slot 1, field for field. The slots are merged
            // independently, so a NewData with only slot 2 filled leaves slot 1 unchanged.
            if (NewData.SerialNumber_2 != 0x00)
                SerialNumber_2 = NewData.SerialNumber_2;
            if (NewData.AssemblyDate_2 != null)
                AssemblyDate_2 = NewData.AssemblyDate_2;
            if (NewData.ModelName_2 != null)
                ModelName_2 = NewData.ModelName_2;
            if (NewData.AlternativeRate_2 != 0x00)
                AlternativeRate_2 = NewData.AlternativeRate_2;
            if (NewData.LifetimeStatus_2 != 0x00)
                LifetimeStatus_2 = NewData.LifetimeStatus_2;
            if (NewData.GsenseErrorRate_2 != null)
            {
                if (NewData.GsenseErrorRate_2 != null)
                {
                    GsenseErrorRate_2 = NewData.GsenseErrorRate_2;
                }
            }
            if (NewData.UnsafeShutdownCount_2 != null)
            {
                if (NewData.UnsafeShutdownCount_2 != null)
                {
                    UnsafeShutdownCount_2 = NewData.UnsafeShutdownCount_2;
                }
            }
            if (NewData.GsenseErrorRate_2_old != null)
            {
                if (NewData.GsenseErrorRate_2_old != null)
                {
                    GsenseErrorRate_2_old = NewData.GsenseErrorRate_2_old;
                }
            }
            if (NewData.UnsafeShutdownCount_2_old != null)
            {
                if (NewData.UnsafeShutdownCount_2_old != null)
                {
                    UnsafeShutdownCount_2_old = NewData.UnsafeShutdownCount_2_old;
                }
            }
        }

        /// <summary>
        /// constructor
        /// </summary>
        public ATAInformation() { }
        /// <summary>
        /// Copies all thirty fields and properties from info, including the NVMe fields and
        /// SerialNumberEx that Merge skips, so info must not be null. Strings are shared by
        /// reference, which does not tie the two objects together because strings are immutable.
        /// </summary>
        public ATAInformation(ATAInformation info)
        {
            AlternativeRate_1 = info.AlternativeRate_1;
            AlternativeRate_2 = info.AlternativeRate_2;
            AssemblyDate_1 = info.AssemblyDate_1;
            AssemblyDate_2 = info.AssemblyDate_2;
            DiskModelName_1 = info.DiskModelName_1;
            DiskModelName_2 = info.DiskModelName_2;
            GsenseErrorRate_1 = info.GsenseErrorRate_1;
            GsenseErrorRate_2 = info.GsenseErrorRate_2;
            GsenseErrorRate_1_old = info.GsenseErrorRate_1_old;
            GsenseErrorRate_2_old = info.GsenseErrorRate_2_old;
            LifetimeStatus_1 = info.LifetimeStatus_1;
            LifetimeStatus_2 = info.LifetimeStatus_2;
            ModelName_1 = info.ModelName_1;
            ModelName_2 = info.ModelName_2;
            pid_1 = info.pid_1;
            pid_2 = info.pid_2;
            sectorsize_1 = info.sectorsize_1;
            sectorsize_2 = info.sectorsize_2;
            SerialNumber_1 = info.SerialNumber_1;
            SerialNumber_2 = info.SerialNumber_2;
            SerialNumberEx_1 = info.SerialNumberEx_1;
            SerialNumberEx_2 = info.SerialNumberEx_2;
            totalsector_1 = info.totalsector_1;
            totalsector_2 = info.totalsector_2;
            UnsafeShutdownCount_1 = info.UnsafeShutdownCount_1;
            UnsafeShutdownCount_2 = info.UnsafeShutdownCount_2;
            UnsafeShutdownCount_1_old = info.UnsafeShutdownCount_1_old;
            UnsafeShutdownCount_2_old = info.UnsafeShutdownCount_2_old;
            vid_1 = info.vid_1;
            vid_2 = info.vid_2;
        }
    }
}
