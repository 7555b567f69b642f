using System;

namespace Sony.PSFUtilWrapper
{
    /// <summary>
    /// Partition layout of a physical drive, as DiskController.GetDriveLayoutInfo returns it.
    /// gpt is null unless the drive is partitioned with GPT.
    /// </summary>
    public class DriveLayoutInfo
    {
        public DriveLayoutGpt gpt;
    }

    /// <summary>
    /// The GPT part of a layout: its partition entries.
    /// </summary>
    public class DriveLayoutGpt
    {
        public PartitionInfoGpt[] gpt;
    }

    public class PartitionInfoGpt
    {
        public Guid partitionType;
    }
}
