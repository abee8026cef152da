/*
 * Decides which elements and references a Revit pick accepts, based on the tool's main mode. Each
 * element test first processes any pending point selection and rejects the element that the point
 * selector already holds. In slope-path mode it accepts elements that neither pass the topography
 * filter nor qualify for cut/join. In mid-point mode it accepts topography or curve-instance
 * elements, and any other mode rejects everything.
 */
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Common.EnumsNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TopographyEditSelectionFilter : ISelectionFilter
{
    private readonly IPointSelector _pointSelector;
    private ElementFilter _topoElementFilter;
    private readonly ElementFilter _curvInstanceFilter;
    private readonly Document _doc;
    private readonly IElementDataWriter _eFilter;
    private readonly IInitializer2 _toolpresentation;
    private readonly IToolContext _toolContext;
    private readonly IPointSelectorEventHandler _pointSelectionHandler;

    public bool AllowElement(Element element)
    {
        if (_pointSelectionHandler.HasPendingSelection())
            _pointSelectionHandler.ProcessPendingSelection();
        
        if (element.Id.Equals(_pointSelector.GetSelectedElementId()))
            return false;

        var mode = _toolContext.MainMode;
        if (mode.Equals(MainMode.InsertMidPoints))
            _toolpresentation.HighlightAtPoint(Cursor.Position);

        switch (ServiceContainer.GetActiveUIDocument().MainMode)
        {
            case MainMode.SlopePath:
                return AllowElementForSlopeLeastCostPath(element);
            case MainMode.InsertMidPoints:
                return AllowElementForMidPointsAddition(element);
            default:
                return false;
        }
    }
    private bool AllowElementForSlopeLeastCostPath(Element element)
    {
        return !_topoElementFilter.PassesFilter(element)
               && 
               !_eFilter.IsValidForCutJoinToField(element);
    }
    
    private bool AllowElementForMidPointsAddition(Element element)
    {
        return _topoElementFilter.PassesFilter(element) 
               || 
               _curvInstanceFilter.PassesFilter(element);
    }

    public bool AllowReference(Reference reference, global::Autodesk.Revit.DB.XYZ position)
    {
        // Each reference test records its global point before deciding, so the point selector gets
        // the point even when the reference is rejected.
        _pointSelector.UpdateGlobalPoint(reference.GlobalPoint);
        var elem = _doc.GetElement(reference);
        switch (ServiceContainer.GetActiveUIDocument().MainMode)
        {
            case MainMode.SlopePath:
                return true;
            case MainMode.InsertMidPoints:
                return _topoElementFilter.PassesFilter(elem);
            default:
                return false;
        }
        
    }
}
