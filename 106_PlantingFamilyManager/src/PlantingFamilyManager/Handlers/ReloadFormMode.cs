namespace PlantingFamilyManager.Handlers
{
    /// <summary>
    /// What the manager window is reloaded after.
    /// </summary>
    public enum ReloadFormMode
    {
        None,
        AfterEditType,
        AfterPlaceInstance,
        AfterMaterialBrowser,
        AfterCreateDatabase,
        AfterDuplicateDatabase,
        AfterEditDatabase
    }
}
