using CurveDrawerNS.Misc;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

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

    ModifyMode GetModifyMode();

    bool IsReversed();

    void SetIsReversed(bool isReversed);

    PickStatus GetPickStatus();

    ModifyType GetModifyType();
}
