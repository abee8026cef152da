/*
 * Configure overloads pass in the document and plugin, capabilities, modify flags, a screen point,
 * text or a UserControl, while the query methods report toggle, chain, copy, multiple and editor
 * state. Offset, radius, modify offset and rotation angle come back as nullable doubles, so
 * callers must handle null. GetOffsetMode returns the InputMode used for the offset.
 */
using Converters;
using Autodesk.Revit.DB;
using CurveDrawerNS.Misc;
using System.Windows.Controls;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal interface IPluginHost
{
    object Configure(Document document, Plugin plugin);
    void Configure(CurveTypeCapabilities capabilities);
    void Configure(ModifyFlags modifyFlags);
    bool Configure(System.Drawing.Point point);
    void Configure(string text);
    void Configure(UserControl control);
    bool IsActive();
    void Configure(object value);
    void Configure(bool value);
    bool IsLoaded();
    void SetVisible(bool isVisible);
    bool CanClose();
    bool IsRunning();

    void ResetToggleButton();

    bool IsChainActive();

    double? GetOffsetValue();

    double? GetRadiusValue();

    void CheckDeleteButton();

    void SetModifyCopyVisibility(bool x);

    bool IsCopyModify();

    InputMode GetOffsetMode();

    double? GetModifyOffsetValue();

    bool IsMultiple();

    bool IsEditorActive();

    void ClearPointSelection();

    double? GetRotateAngleValue();
}
