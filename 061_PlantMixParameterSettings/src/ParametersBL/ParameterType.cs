namespace PlantMixParameterSettings.ParametersBL
{
    /// <summary>
    /// The kind of a parameter, which sets its colour and sort order in the lists.
    /// </summary>
    public enum ParameterType
    {
        None,
        Environment,
        General,
        System,
        Project,
        Shared,
        Family
    }
}
