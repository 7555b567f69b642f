namespace Sony.MemoryCardManagementUtility
{
    /// <summary>
    /// A physical disk and one of its drive letters (or a text containing "unknown").
    /// </summary>
    public class DeviceInfo
    {
        public string DeviceID;
        public string DriveLatter;

        public DeviceInfo(string deviceID, string driveLatter)
        {
            this.DeviceID = deviceID;
            this.DriveLatter = driveLatter;
        }
    }
}
