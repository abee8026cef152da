namespace PlantMixParameterSettings.ParametersBL
{
    /// <summary>
    /// The general parameters a planting mix can show: the three computed from the mix (coverage,
    /// density, spacing) and the built-in model parameters of Parameters; None for any other.
    /// </summary>
    public enum GeneralParameters
    {
        None,
        Coverage,
        Density,
        Spacing,
        Family,
        Type,
        Description,
        Cost,
        TypeComments,
        TypeMark
    }
}
