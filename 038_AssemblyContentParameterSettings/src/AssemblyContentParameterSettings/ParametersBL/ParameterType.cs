namespace AssemblyContentParameterSettings.ParametersBL
{
    /// <summary>
    /// Where a parameter comes from; it sets the parameter's colour and sort ratio.
    /// </summary>
    public enum ParameterType
    {
        None,
        General,
        Shared,
        Project,
        Family,
        System,
        Environment
    }
}
