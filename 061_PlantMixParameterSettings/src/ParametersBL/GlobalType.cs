namespace PlantMixParameterSettings.ParametersBL
{
    /// <summary>
    /// Where a parameter comes from (the general list or a custom family, shared or project
    /// parameter; its name is stored as the parameter's type text), and the session's run state.
    /// </summary>
    public enum GlobalType
    {
        None,
        General,
        Custom,
        Run
    }
}
