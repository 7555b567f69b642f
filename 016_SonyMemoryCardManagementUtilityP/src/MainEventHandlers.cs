namespace Sony.MemoryCardManagementUtility.PSZ.Main
{
    /// <summary>Main.ChangeRegistryValueEvent: a user setting (rewriting-life caution) changed.</summary>
    public delegate void ChangeRegistryValueEventHandler();

    /// <summary>Main.EditMediaInformationEvent: a registered medium was renamed.</summary>
    public delegate void EditMediaInformationEventHandler(string currentMediaName, string updateMediaName);

    /// <summary>Main.UpdateDataSourceEvent: the media database changed and views reload it.</summary>
    public delegate void UpdateDataSourceEventHandler();
}
