using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Moves the picked curve shapes one step (ten pixels of the view's scale, or a tenth of a foot
/// without one) along the view's right or up direction for an arrow key; other keys move nothing.
/// </summary>
internal sealed class ElementNudger : IReferenceHandler
{
    private readonly IPointMapper _pointMapper;

    public ElementNudger(IPointMapper pointMapper)
    {
        _pointMapper = pointMapper;
    }

    public void HandleReferences(UIApplication uiApplication, IList<Reference> references, ArrowKey arrowKey)
    {
        var view = uiApplication.ActiveUIDocument.ActiveGraphicalView;
        double step = (_pointMapper.GetModelUnitsPerPixel() ?? 0.01) * 10;
        XYZ direction;
        switch (arrowKey)
        {
            case ArrowKey.Left: direction = view.RightDirection.Negate(); break;
            case ArrowKey.Right: direction = view.RightDirection; break;
            case ArrowKey.Up: direction = view.UpDirection; break;
            case ArrowKey.Down: direction = view.UpDirection.Negate(); break;
            default: return;
        }
        var document = uiApplication.ActiveUIDocument.Document;
        var ids = new List<ElementId>();
        foreach (var reference in references) ids.Add(reference.ElementId);
        if (ids.Count == 0) return;
        ElementTransformUtils.MoveElements(document, ids, direction * step);
    }
}
