using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointsSelectionManagerNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InsertLineFamilyNS.FamilyInserterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

/// <summary>
/// The two picks of the midpoint insertion: a topo point, then a second topo point while the
/// preview line follows the cursor from the first one.
/// </summary>
internal partial class InsertMidPointsPointsBySelection
{
    /// <summary>
    /// Null when the pick is cancelled or lands on nothing that holds a point.
    /// </summary>
    private XYZ GetFirstPoint()
    {
        try
        {
            _temporaryPointsSelectionManager.PrepareSelection(_uiApp, new TemporaryPointsSelectionSettings { ActivateHooks = true });
            var reference = _uiDoc.Selection.PickObject(ObjectType.PointOnElement, _filtersFactory.TopoPointsSelectionFilter,
                _multiLangManager.GetValue(MultiLangKey.SlFirstTopoSurfPoint));
            return GetPointFromReference(reference);
        }
        catch
        {
            return null;
        }
        finally
        {
            _temporaryPointsSelectionManager.Finish();
        }
    }

    private XYZ GetSecondPoint(XYZ firstPoint)
    {
        try
        {
            _previewCreator.Init(_uiApp, firstPoint);
            _temporaryPointsSelectionManager.PrepareSelection(_uiApp, new TemporaryPointsSelectionSettings { ActivateHooks = true });
            var reference = _uiDoc.Selection.PickObject(ObjectType.PointOnElement, _filtersFactory.GetInsertMidPointsPreviewFilter(_previewCreator, _doc),
                _multiLangManager.GetValue(MultiLangKey.SlSecondTopoSurfPoint));
            return GetPointFromReference(reference);
        }
        catch
        {
            return null;
        }
        finally
        {
            _temporaryPointsSelectionManager.Finish();
        }
    }

    /// <summary>
    /// A topo point element gives the point of its geometry; anything else gives the picked spot.
    /// </summary>
    private XYZ GetPointFromReference(Reference reference)
    {
        var element = _doc.GetElement(reference);
        var point = element?.get_Geometry(new Options()).OfType<Point>().FirstOrDefault();
        return point?.Coord ?? reference.GlobalPoint;
    }
}
