namespace Sony.MemoryCardManagementUtility.PSZ.SatelliteResource
{
    /// <summary>
    /// This class provides the resource manager for the PSZ messages (PSZSatelliteResource.resx).
    /// </summary>
    public static class PSZSatelliteResource
    {
        private static global::System.Resources.ResourceManager resourceMan;

        /// <summary>
        /// Gets the resource manager.
        /// </summary>
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager(
                        "Sony.MemoryCardManagementUtility.PSZ.SatelliteResource.PSZSatelliteResource",
                        typeof(PSZSatelliteResource).Assembly);
                }
                return resourceMan;
            }
        }
    }
}
