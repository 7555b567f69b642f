namespace Sony.MemoryCardManagementUtility.MSZ.SatelliteResource
{
    public static class MSSatelliteResource
    {
        /// <summary>
        /// Gets the mSSatelliteResource resource manager.
        /// </summary>
        /// <returns>The mSSatelliteResource resource manager.</returns>
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // Returns the manager Resource1 creates on first use and caches, so both classes
                // share one instance.
                return Resource1.ResourceManager;
            }
        }
    }
}
