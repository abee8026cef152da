/*
 * Keeps an ordered list of topography curves and a flag for whether the chain must be closed, and
 * answers queries over that list: whether every curve is bounded, the Revit geometry of each
 * curve, the nearest curve and least distance to a point, a transformed copy, and deletion of the
 * elements tied to the curves.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SurfaceFromEdgeNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class CurveChain
{
    private IList<TopoCurve> _curveEntities;
    private readonly bool _hasToBeClosedCurve;

    public CurveChain(IList<TopoCurve> curveEntities, bool hasToBeClosedCurve)
    {
        _curveEntities = curveEntities;
        _hasToBeClosedCurve = hasToBeClosedCurve;
    }

    public CurveChain(IList<Curve> curves, bool hasToBeClosedCurve)
    {
        // Wraps each Revit curve in a CurveEntity, so both constructors end with a list of
        // TopoCurve.
        _curveEntities = curves.Select(curve => (TopoCurve)new CurveEntity(curve)).ToList();
        _hasToBeClosedCurve = hasToBeClosedCurve;
    }

    public IList<TopoCurve> GetCurves()
    {
        // Returns the stored list itself, not a copy, so changes the caller makes show up in this
        // chain.
        return _curveEntities;
    }

    public bool IsEmpty()
    {
        return !_curveEntities.Any();
    }

    public bool IsClosed()
    {
        // Reports the flag given at construction; the end points of the curves are not checked.
        return _hasToBeClosedCurve;
    }

    public bool AllCurvesValid()
    {
        // Also true for an empty chain, since All finds no failing item.
        return _curveEntities.All(curveEntity => curveEntity is CurveEntityBounded);
    }

    public IList<GeometryObject> GetGeometryObjects()
    {
        return _curveEntities.Select(curveEntity => curveEntity.GetGeometryCurve()).Cast<GeometryObject>().ToList();
    }

    public TopoCurve GetNearestCurve(XYZ xyz)
    {
        // Throws on an empty chain; among equal distances the earlier curve wins, because OrderBy
        // keeps list order.
        return _curveEntities.OrderBy(curveEntity => curveEntity.GetDistance(xyz)).First();
    }

    public CurveChain TransformCurves(Transform transform)
    {
        return new CurveChain(_curveEntities.Select(item => item.TransformWhole(transform)).ToList(), IsClosed());
    }

    public double GetMinDistance(XYZ xyz)
    {
        return _curveEntities.Min(curveEntity => curveEntity.GetMin(xyz));
    }

    public void DeleteAssociatedElements(Document document)
    {
        List<ElementId> fillPatternsIds = _curveEntities.SelectMany(item => item.GetElementIds()).Where(item => item!=ElementId.InvalidElementId).ToList();
        if(CollectionHelper.HasAny(fillPatternsIds)) document.Delete(fillPatternsIds);
    }
}
