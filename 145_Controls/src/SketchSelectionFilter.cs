/*
 * Selection filter that drives curve editing while the user hovers. Each tested element refreshes
 * void calculations and reports the cursor position. If the element resolves to a neighbouring
 * curve anchor, the filter moves the parent anchor's curves toward it, regenerates the document,
 * and updates the settings and height data.
 */
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Windows.Forms;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class SketchSelectionFilter : ISelectionFilter
{     
    private readonly ISelectionFilterFactory _CustomSelectionFilter;
    private readonly IList<CurveAnchor> _BezierCurveMoverDictionary;
    private readonly HashSet<CurveAnchor> _BezierCurveMoverWithNeighPointDic;
    private readonly CurveAnchor _BezierCurveMoverParent;
    private readonly IList<Curve> _CurveCollection;
    private readonly IAppLifecycle _AdditionalUtils;
    private readonly IPointDragHandler _HeightsFacadant;

    public bool AllowElement(Element element)
    {
        if (_HeightsFacadant.IsVoidCalculationNeeded())
        {
            _HeightsFacadant.RecalculateVoidAddition();
        }

        _AdditionalUtils.OnPointChanged(Cursor.Position);

        ((IPanelState)_BezierCurveMoverParent).SetBezierController();

        // The tool host flag is reset to false after recalculating, so this recalculation runs
        // once for each time the flag is raised.
        if (ApplicationHost.GetToolHost().IsVoidCalculationNeeded())
        {
            ApplicationHost.GetCurveMover().RecalculateVoidAddition();
            ApplicationHost.GetToolHost().UpdateFlag(false);
        }

        if (!_CustomSelectionFilter.CanSelectWithin(element, _BezierCurveMoverWithNeighPointDic, _BezierCurveMoverParent))
        {
            return false;
        }            

        // Elements that pass the factory check but map to no CurveAnchor are rejected.
        CurveAnchor bezierCurveMoverNeig = DetectBezierCurveMover(element);

        if (bezierCurveMoverNeig == null)
        {
            return false;
        }

        ApplicationHost.GetCurveMover().PointMovedEventInvokeWrapper(_BezierCurveMoverParent, bezierCurveMoverNeig, _BezierCurveMoverDictionary, _CurveCollection);

        // Regeneration comes before ApplySetting and the height update, so both read the geometry
        // produced by the move.
        element.Document.Regenerate();

        ApplicationHost.GetToolHost().ApplySetting(Cursor.Position);

        ApplicationHost.GetHeightsFacadant().UpdateHeightsCollectionDictionary();

        return true;
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        return true;
    }
}
