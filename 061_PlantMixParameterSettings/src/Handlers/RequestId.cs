namespace PlantMixParameterSettings.Handlers
{
    /// <summary>
    /// The requests the window and the modes queue for the external event handler.
    /// </summary>
    public enum RequestId
    {
        None,
        Main,
        CreateFamily,
        MainContinue
    }
}
