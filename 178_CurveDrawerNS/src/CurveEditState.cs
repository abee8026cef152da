/*
 * Holds the curve drawer's current editing choices: modify mode, curve type, reversal flag, pick
 * status and modify type. Each value is stored as given, with no checks. Callers read them through
 * the Get methods or the CurveType property, and write them through the Apply overloads, which the
 * compiler picks by the argument's type.
 */
using CurveDrawerNS.Misc;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class CurveEditState : ICurveTypeSelector
{
    private ModifyMode _modifyMode;

    private EnvCurveType _curveType;

    private bool _isReversed;

    private PickStatus _pickStatus;

    private ModifyType _modifyType;

    public ModifyMode GetModifyMode()
    {
        return _modifyMode;
    }

    /// <summary>
    /// Passing a ModifyMode value lands in this Apply overload.
    /// </summary>
    public void Apply(ModifyMode modifyMode)
    {
        _modifyMode = modifyMode;
    }

    public EnvCurveType CurveType
    {
        get { return _curveType; }
        set { _curveType = value; }
    }

    public bool IsReversed()
    {
        return _isReversed;
    }

    public void SetIsReversed(bool isReversed)
    {
        _isReversed = isReversed;
    }

    public PickStatus GetPickStatus()
    {
        return _pickStatus;
    }

    public void Apply(PickStatus pickStatus)
    {
        _pickStatus = pickStatus;
    }

    public ModifyType GetModifyType()
    {
        return _modifyType;
    }

    public void Apply(ModifyType modifyType)
    {
        _modifyType = modifyType;
    }
}
