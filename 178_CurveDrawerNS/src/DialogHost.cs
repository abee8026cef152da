using System.Windows.Controls;
using CurveDrawerNS.Entities.MainWindowNS.MVVM.View.AdditionalViews;
using CurveDrawerNS.Misc;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// The options panel of a mode: drawing has its own; in Modify mode the current modify tool decides
/// (offset, move and copy, rotate, mirror or align); any other mode has none.
/// </summary>
internal sealed class DialogHost : DialogHostType
{
    private readonly ICurveTypeSelector _curveTypeSelector;

    public DialogHost(ICurveTypeSelector curveTypeSelector)
    {
        _curveTypeSelector = curveTypeSelector;
    }

    public UserControl CreateControl(object mode)
    {
        if (mode is ModifyMode.DrawCurve) return new DrawAdditionalView();
        if (!(mode is ModifyMode.Modify)) return null;
        switch (_curveTypeSelector.GetModifyType())
        {
            case ModifyType.Offset:
                return new OffsetAdditionalView();
            case ModifyType.Move:
            case ModifyType.Copy:
                return new MoveCopyAdditionalView();
            case ModifyType.Rotate:
                return new RotateAdditionalView();
            case ModifyType.MirrorByPicking:
            case ModifyType.MirrorByDrawing:
                return new MirrorAdditionalView();
            case ModifyType.Align:
                return new AlignAdditionalView();
            default:
                return null;
        }
    }
}
