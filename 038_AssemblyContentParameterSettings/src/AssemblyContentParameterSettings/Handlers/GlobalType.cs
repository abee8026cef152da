namespace AssemblyContentParameterSettings.Handlers
{
    /// <summary>
    /// Type of the current active command.
    /// </summary>
    public enum GlobalType
    {
        Run
    }
}
