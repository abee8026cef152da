using CurveDrawerNS.Misc;

/// <summary>
/// Adjusts the selected curve type to the current mode and pick state.
/// </summary>
internal interface ICurveTypeSelector
{
    void Apply(ModifyMode modifyMode);
    /// <summary>
    /// The curve type that the Apply overloads read and update.
    /// </summary>
    EnvCurveType CurveType { get; set; }
    void Apply(PickStatus pickStatus);
    void Apply(ModifyType modifyType);
}
