namespace AssemblyContentParameterSettings.Handlers
{
    /// <summary>
    /// The task the request handler runs next: the main window, the annotation family mode, or
    /// the main window again after the tag family was loaded back.
    /// </summary>
    public enum RequestId
    {
        None,
        Main,
        CreateFamily,
        MainContinue
    }
}
