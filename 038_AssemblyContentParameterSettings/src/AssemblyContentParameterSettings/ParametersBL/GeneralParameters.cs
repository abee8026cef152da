namespace AssemblyContentParameterSettings.ParametersBL
{
    /// <summary>
    /// The general parameters every assembly member can show: the amount of equal members and the
    /// built-in type parameters of <see cref="Parameters"/>.
    /// </summary>
    public enum GeneralParameters
    {
        None,
        Amount,
        Family,
        Type,
        Description,
        Cost,
        TypeComments,
        TypeMark
    }
}
