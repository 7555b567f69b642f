namespace Sony.MemoryCardManagementUtility.SatelliteResource
{
    /// <summary>
    /// This class provides the resource manager for application messages.
    /// </summary>
    public static class SxSMmSatelliteResource
    {
        /// <summary>
        /// Gets the resource manager.
        /// </summary>
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // Shares Resource1's lazily created manager; callers pass their own culture, since
                // Resource1.Culture is not applied.
                return global::Sony.MemoryCardManagementUtility.SatelliteResource.Resource1.ResourceManager;
            }
        }
    }
}
