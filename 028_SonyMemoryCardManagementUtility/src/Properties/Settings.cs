namespace Sony.MemoryCardManagementUtility.Properties
{
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        /// <summary>
        /// Name under which the running instance publishes its MultipleRunController.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("MultipleRunController")]
        public string ObjectURI
        {
            get
            {
                return ((string)(this["ObjectURI"]));
            }
        }
    }
}
