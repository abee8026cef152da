/*
 * Holds one floor's conversion data: its slab-shape vertices, its id and whether it has openings,
 * all fixed at construction. Curve loops, level id and toposolid type id start unset and are
 * filled later by UpdateBoundary, LoadLevelFromFloor or SetLevelId, and LoadTypeId or SetTypeId.
 * CreateEmpty gives a placeholder with no document, which HasGeometry reports as having no
 * geometry. Every method that reads the floor back through the stored document needs a non-empty
 * instance.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using FloorToToposolidConverter.IoC;

internal sealed class FloorData
{
    private readonly Document _doc;
    private readonly IList<XYZ> _outerVertices;
    private IList<CurveLoop> _innerCurveLoops;
    private readonly ElementId _floorId;
    private readonly bool _isContainsOpenings;
    private ElementId _toposolidType;
    private ElementId _levelId;

    public FloorData(Document doc, IList<XYZ> outerVertices, ElementId floorId)
    {
        _outerVertices = outerVertices;
        _floorId = floorId;
        _doc = doc;

        // Without a document the floor cannot be looked up, so the openings flag keeps its default
        // of false.
        if (doc == null) return;
        _isContainsOpenings = IoCContainer.MainResolve<IDependencyResolver>()
            .HasFloorOpenings(doc.GetElement(floorId) as Floor);
    }

    public IList<XYZ> GetBoundaryPoints()
    {
        return _outerVertices;
    }

    public IList<CurveLoop> GetCurveLoops()
    {
        return _innerCurveLoops;
    }

    private void SetCurveLoops(IList<CurveLoop> curveLoop)
    {
        _innerCurveLoops = curveLoop;
    }

    public ElementId GetFloorId()
    {
        return _floorId;
    }

    /// <summary>
    /// Returns the openings flag computed in the constructor, so it is true only for a floor with
    /// openings.
    /// </summary>
    public bool IsEligible()
    {
        return _isContainsOpenings;
    }

    public ElementId GetTypeId()
    {
        return _toposolidType;
    }

    private void SetIdMakingToposolid(ElementId elementId)
    {
        _toposolidType = elementId;
    }
    
    public ElementId GetLevelId()
    {
        return _levelId;
    }

    private void SetIdLevelFloor(ElementId elementId)
    {
        _levelId = elementId;
    }

    /// <summary>
    /// Picks the curve-loop provider for the mode: design mode, or a floor without openings, uses
    /// the profile provider, and the rest use the solid builder.
    /// </summary>
    public void UpdateBoundary(FloorMode rebuildPointsMode)
    {
        Floor floor = _doc.GetElement(GetFloorId()) as Floor;
        ICurveLoopProvider parameterConverter = IoCContainer.MainResolve<IFloorStrategyFactory>().CreateStrategy(floor, rebuildPointsMode);
        SetCurveLoops(parameterConverter.GetCurveLoops(floor));
    }

    /// <summary>
    /// The curve loops stay null until UpdateBoundary runs, so call it first when the boundary
    /// points may be empty.
    /// </summary>
    public bool HasGeometry()
    {
        return _doc != null && (GetBoundaryPoints().Any() || GetCurveLoops().Any());
    }

    public static FloorData CreateEmpty()
    {
        return new FloorData(null, new List<XYZ>(), ElementId.InvalidElementId);
    }

    /// <summary>
    /// Moves each point by tolerance along X and Y and keeps Z; with tolerance 0.5, (1, 2, 3)
    /// becomes (1.5, 2.5, 3).
    /// </summary>
    public IList<XYZ> ScaleBoundaryPoints(double tolerance)
    {
        return GetBoundaryPoints().Select(point => new XYZ(point.X + tolerance, point.Y + tolerance, point.Z)).ToList();
    }

    public IList<Face> GetTopFaces()
    {
        Floor floor = _doc.GetElement(GetFloorId()) as Floor;
        // Turns the top-face references of the floor back into geometry and keeps only those that
        // resolve to a Face.
        return HostObjectUtils.GetTopFaces(floor)
            .Select(floor.GetGeometryObjectFromReference).OfType<Face>().ToList();
    }

    public void SetLevelId(ElementId elementId)
    {
        SetIdLevelFloor(elementId);
    }

    public void LoadLevelFromFloor()
    {
        SetIdLevelFloor(_doc.GetElement(GetFloorId()).LevelId);
    }

    public void SetTypeId(ElementId elementId)
    {
        SetIdMakingToposolid(elementId);
    }

    /// <summary>
    /// The resolver is given the floor's type and returns a matching toposolid type id, which later
    /// conversion steps read through GetTypeId.
    /// </summary>
    public void LoadTypeId()
    {
        var floor = _doc.GetElement(GetFloorId());
        HostObjAttributes floorType = _doc.GetElement(floor.GetTypeId()) as HostObjAttributes;
        SetIdMakingToposolid(IoCContainer.MainResolve<TypeIdResolver>().GetOrCreateToposolidType(floorType));
    }

    public bool HasVariableLayers()
    {
        var toposolidType = _doc.GetElement(GetTypeId()) as ToposolidType;
        // Also returns true when the stored id does not resolve to a ToposolidType; otherwise it
        // is true only if the compound structure marks a variable layer, with -1 meaning none.
        return toposolidType == null || toposolidType.GetCompoundStructure().VariableLayerIndex > -1;
    }
}
