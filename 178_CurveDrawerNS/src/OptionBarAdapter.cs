/*
 * Adapts the option bar's AlignmentPanelViewModel to the IPluginHost calls made by the drawing and
 * modify tools. It reads offset, radius, copy, multiple, disjoin and rotation settings, and it
 * sets visibilities, enabled flags and the checked toggle. The view model exists only after
 * Configure(Document, Plugin) has received a valid document. Until then most readers return null,
 * false or a default, while members that dereference it directly need it to exist. Several readers
 * also consult the curve type selector, so a value counts only in the matching mode or modify
 * type.
 */
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names
#nullable enable

using System;
using Converters;
using CurveDrawerNS.Misc;
using Autodesk.Revit.DB;
using Point = System.Drawing.Point;

internal sealed class OptionBarAdapter : IPluginHost
{
    private readonly ICurveTypeSelector _curveTypeSelector;
    private AlignmentPanelViewModel? _uiCtrl;

    public OptionBarAdapter(ICurveTypeSelector curveTypeSelector)
    {
        _curveTypeSelector = curveTypeSelector;
    }

    public object? Configure(Document? doc = null, Plugin p = Plugin.Ultimate)
    {
        // A null or invalid document leaves the current view model in place, and that view model,
        // possibly null, is returned.
        if (doc?.IsValidObject ?? false)
        {
            _uiCtrl = new AlignmentPanelViewModel(doc, p);
        }

        return _uiCtrl;
    }

    public void ResetToggleButton()
    {
        _uiCtrl!.IsToggleButtonChecked = EnvCurveType.Undefined;
    }

    public void Configure(CurveTypeCapabilities x)
    {
        if (_uiCtrl is null) return;

        // Capabilities map onto the bar: tangent support enables chaining, point support shows the
        // offset field, and fillet support shows the radius field.
        _uiCtrl.IsChainEnabled = x.IsTangentSupported();

        _uiCtrl.OffsetVisibility = Visibility(x.IsPointSupported());

        // Under the AlignmentTools plugin the radius field stays collapsed whatever the
        // capabilities say.
        if (_uiCtrl is not null && _uiCtrl.Plugin.Equals(Plugin.AlignmentTools))
        {
            _uiCtrl.RadiusVisibility = System.Windows.Visibility.Collapsed;
        }
        else
        {
            _uiCtrl!.RadiusVisibility = Visibility(x.IsFilletSupported());
        }
    }

    private System.Windows.Visibility Visibility(bool isVis)
    {
        var vis = isVis ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        return vis;
    }

    public bool IsChainActive()
    {
        if (_uiCtrl is null) return false;

        // Chaining counts only in DrawCurve mode, and then only when it is both enabled and
        // checked.
        if (!_curveTypeSelector.GetModifyMode().Equals(ModifyMode.DrawCurve)) return false;

        return _uiCtrl.IsChainEnabled && _uiCtrl.IsChain;
    }

    public double? GetOffsetValue()
    {
        // No offset is returned while the radius option is checked or the offset field is hidden.
        if (_uiCtrl!.IsRadiusChecked || !_uiCtrl.OffsetVisibility.Equals(System.Windows.Visibility.Visible)) return null;

        if (!_curveTypeSelector.GetModifyMode().Equals(ModifyMode.DrawCurve)) return null;

        var distVal = _uiCtrl?.OffsetValue();

        return distVal ?? default;
    }

    public double? GetRadiusValue()
    {
        if (_uiCtrl is null) return null;

        // A radius is returned only when its field is visible and checked; otherwise the result is
        // null.
        if (!_uiCtrl.RadiusVisibility.Equals(System.Windows.Visibility.Visible) || !_uiCtrl.IsRadiusChecked) return null;

        return _uiCtrl?.RadiusValue();
    }

    public void CheckDeleteButton()
    {
        if (_uiCtrl is null) return;

        _uiCtrl.IsToggleButtonChecked = ModifyType.Delete;
    }

    public void SetModifyCopyVisibility(bool x)
    {
        if (_uiCtrl is null) return;

        _uiCtrl.ModifyCopyVisibility = x ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
    }

    public bool IsCopyModify()
    {
        if (_uiCtrl is null) return false;

        // Copy applies only while the copy option is visible, so a hidden but checked box still
        // means move.
        if (!_uiCtrl.ModifyCopyVisibility.Equals(System.Windows.Visibility.Visible)) return false;

        return _uiCtrl.IsCopyModify;
    }

    public void Configure(ModifyFlags x)
    {
        if (_uiCtrl is null) return;

        // The mirror flag shows the copy option, the duplicate flag enables Multiple and the move
        // flag enables Disjoin.
        _uiCtrl.ModifyCopyVisibility = x.GetMirrorFlag() ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        _uiCtrl.IsModifyMultipleEnabled = x.GetDuplicateFlag();
        _uiCtrl.IsDisjoinEnabled = x.GetMoveFlag();
    }

    public InputMode GetOffsetMode()
    {
        if (_uiCtrl is null) return InputMode.Numerical;

        return _uiCtrl.OffsetMode;
    }

    public double? GetModifyOffsetValue()
    {
        if (_uiCtrl is null) return null;

        // A modify offset is returned only in Numerical input mode and while the modify type is
        // Offset.
        if (!_uiCtrl.OffsetMode.Equals(InputMode.Numerical)) return null;

        if (!_curveTypeSelector.GetModifyType().Equals(ModifyType.Offset)) return null;

        var offsetValue = _uiCtrl.ModifyOffsetValue();

        if (!offsetValue.HasValue) return null;

        // Values must exceed 1e-5: 0.5 is returned, while 0.00001 or any negative value gives
        // null.
        return offsetValue.Value > 1e-5 ? offsetValue : null;
    }

    public bool IsMultiple()
    {
        if (!_uiCtrl!.IsModifyMultipleEnabled) return false;

        return _uiCtrl?.IsMultiple ?? false;
    }

    public bool IsEditorActive()
    {
        return _uiCtrl?.IsActive() ?? false;
    }

    public void ClearPointSelection()
    {
        _uiCtrl!.SetActive(false);
    }

    public bool Configure(Point p)
    {
        var res = _uiCtrl!.IsPointInBounds(p);
        return res;
    }

    public void Configure(string x)
    {
        // The string is resolved through CurveModifyLookup, and an unknown string becomes
        // Undefined and is ignored. FinishSketch and CancelSketch end editing, committing or
        // discarding. Any other value becomes the checked toggle and is raised.
        var type = GetModType(x);

        if (type.Equals(EnvCurveType.Undefined))
        {
            return;
        }

        if (type.Equals(ModifyType.FinishSketch))
        {
            _uiCtrl!.FinishEditing(true, true);
            return;
        }

        if (type.Equals(ModifyType.CancelSketch))
        {
            _uiCtrl!.FinishEditing(false, true);
            return;
        }

        _uiCtrl!.IsToggleButtonChecked = type;

        Raise(type);
    }

    public void Configure(System.Windows.Controls.UserControl p)
    {
        _uiCtrl!.AdditionalPanel = p;
    }

    public bool IsActive()
    {
        var val = _uiCtrl!.IsDisjoinEnabled && _uiCtrl!.Disjoin;
        return val;
    }

    public void Configure(object x)
    {
        _uiCtrl!.IsToggleButtonChecked = x;
    }

    public void Configure(bool x)
    {
        if (_uiCtrl is null) return;

        _uiCtrl.IsPasteEnabled = x;
    }

    public bool IsLoaded()
    {
        return _uiCtrl?.CopyRotate ?? false;
    }

    public void SetVisible(bool x)
    {
        if (_uiCtrl is null) return;

        _uiCtrl.IsRotationPointChangeAvailable = x;
    }

    public double? GetRotateAngleValue()
    {
        if (_uiCtrl is null) return null;

        return _uiCtrl.RotateAngleValue();
    }

    public bool CanClose()
    {
        if (_uiCtrl is null) return false;

        return _uiCtrl.DisjoinRotate;
    }

    public bool IsRunning()
    {
        if (_uiCtrl is null) return false;

        return _uiCtrl.IsMultipleAlign;
    }

    private void Raise(object t)
    {
        // An EnvCurveType starts drawing that curve type and a ModifyType runs that modify action.
        // Any other type does nothing.
        switch (t)
        {
            case EnvCurveType c:
                _uiCtrl?.DrawCurve(c);
                break;
            case ModifyType m:
                _uiCtrl?.RunModifyAction(m);
                break;
        }
    }

    private object GetModType(string x)
    {
        var type = new CurveModifyLookup().ValueOf(x) ?? EnvCurveType.Undefined;
        return type;
    }
}
