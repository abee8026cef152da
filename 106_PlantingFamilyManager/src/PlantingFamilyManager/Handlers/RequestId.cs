namespace PlantingFamilyManager.Handlers
{
    /// <summary>
    /// The step the request handler runs next: None opens the manager window, WaitMode keeps it
    /// open, ReloadFormMode rebuilds it, and the others run a host command before reloading.
    /// </summary>
    public enum RequestId
    {
        None,
        WaitMode,
        ReloadFormMode,
        UnitsPostableMode,
        PlaceInstanceMode,
        MaterialBrowserMode,
        EditTypeGroups
    }
}
