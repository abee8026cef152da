namespace AssemblyContentParameterSettings.ParametersBL
{
    /// <summary>
    /// Whether a parameter is one of the general parameters or a custom one read from the
    /// project's families and bindings.
    /// </summary>
    public enum GlobalType
    {
        None,
        General,
        Custom
    }
}
