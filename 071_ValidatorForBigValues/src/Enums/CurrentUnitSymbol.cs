namespace ValidatorForBigValues.Enums
{
    /// <summary>
    /// The unit symbol the project shows after feet and inch values; None shows the default mark.
    /// </summary>
    public enum CurrentUnitSymbol
    {
        None,
        FeetFOOT,
        Feetft,
        FeetLF,
        Inchin,
        Inchpo
    }
}
