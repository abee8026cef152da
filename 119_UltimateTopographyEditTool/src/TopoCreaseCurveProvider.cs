/*
 * Collects the crease curves of a topography element. Toposolids yield their user-drawn slab shape
 * creases plus the lines from the line writer. Any of those lines that matches an additional
 * crease, in either direction within a small distance, is then dropped. Topography surfaces yield
 * only the line writer's lines, and an invalid id or any other element kind gives an empty list.
 * GetCurves stores the document in a field first, because reading toposolid creases may enable the
 * shape editor and regenerate that document.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using RTree;
using UltimateTopographyEditTool.Entities.StoragesNS.CreaseInTopoElemStorageNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TopoCreaseCurveProvider : ICurveProvider
{
    private readonly IToposolidDataStore _toposolidDataStore;
    private readonly ILineWriter _lineWriter;
    private readonly ISurfaceDataStore _surfaceDataStore;
    private readonly IAdditionalCreasesStorage _additionalCreasesStorage;
    private readonly ISpatialIndexer _spatialIndexer;
    private Document _doc;

    public TopoCreaseCurveProvider(
        IToposolidDataStore toposolidDataStore,
        ILineWriter lineWriter,
        ISurfaceDataStore surfaceDataStore,
        IAdditionalCreasesStorage additionalCreasesStorage,
        ISpatialIndexer spatialIndexer
    )
    {
        _toposolidDataStore = toposolidDataStore;
        _lineWriter = lineWriter;
        _surfaceDataStore = surfaceDataStore;
        _additionalCreasesStorage = additionalCreasesStorage;
        _spatialIndexer = spatialIndexer;
    }

    public IList<Curve> GetCurves(Document doc, ElementId elemId)
    {
        SetDocument(doc);

        if (elemId.Equals(ElementId.InvalidElementId))
        {
            return new List<Curve>();
        }

        Element elem = doc.GetElement(elemId);

        if (elem is Toposolid toposolid)
        {
            return GetAllCreases(toposolid);
        }
        if (elem is TopographySurface topographySurface)
        {
            return GetAllCreases(topographySurface);
        }

        return new List<Curve>();
    }

    private void SetDocument(Document doc)
    {
        _doc = doc;
    }

    private IList<Curve> GetAllCreases(Toposolid toposolid)
    {
        IList<Curve> topoElemCurves = GetTopoElemCurves(toposolid);
        IList<Curve> userCreasesCurves = GetUserCreasesCurves(toposolid);
        IList<Curve> additionalCreasesCurves = GetAdditionalCreasesCurves(toposolid);
        List<Curve> allCurves = topoElemCurves.Concat(userCreasesCurves).ToList();

        // Only lines are checked for removal, so curves of any other kind always survive.
        return RemoveExtraUserCreases(allCurves, additionalCreasesCurves);
    }

    private IList<Curve> RemoveExtraUserCreases(List<Curve> allCurves, IList<Curve> additionalCreasesCurves)
    {
        // Indexes the additional creases so that each candidate line is compared only against
        // creases whose bounds intersect its own.
        RTree<Curve> treeWithoutLines = _spatialIndexer.BuildCurveTree2(additionalCreasesCurves, 0.001);
        List<Line> extraLines = allCurves
            .OfType<Line>()
            .Where(elem => AllLinesIntersectLines(elem, treeWithoutLines))
            .ToList();
        return allCurves.Except(extraLines).ToList();
    }

    private bool AllLinesIntersectLines(Line line, RTree<Curve> treeWithoutLines)
    {
        Rectangle rect = _spatialIndexer.CreateBounds(line, null);
        // The tree query only narrows the candidates; LinesMatch then decides by comparing
        // endpoints.
        return treeWithoutLines.Intersects(rect)
            .OfType<Line>()
            .Any(treeLine => LinesMatch(line, treeLine));
    }

    private bool LinesMatch(Line fromCurve, Line curveFromTree)
    {
        // && binds tighter than ||, so this tests two alternatives: same direction or reversed.
        // Example: (0,0,0)-(10,0,0) matches (10,0,0)-(0,0,0.00005) through the reversed pair.
        return fromCurve.GetEndPoint(0).DistanceTo(curveFromTree.GetEndPoint(0)) < 0.0001 &&
               fromCurve.GetEndPoint(1).DistanceTo(curveFromTree.GetEndPoint(1)) < 0.0001 ||
               fromCurve.GetEndPoint(0).DistanceTo(curveFromTree.GetEndPoint(1)) < 0.0001 &&
               fromCurve.GetEndPoint(1).DistanceTo(curveFromTree.GetEndPoint(0)) < 0.0001;
    }

    private IList<Curve> GetUserCreasesCurves(Toposolid toposolid)
    {
        PlaneTransformer toposolidData = _toposolidDataStore.GetToposolidData(toposolid);
        // The stored data is only checked for presence; without it no user creases are returned.
        if (toposolidData is null)
        {
            return new List<Curve>();
        }

        return _lineWriter.WriteLines(toposolid)
            .Select(line => (Curve)line)
            .ToList();
    }

    private IList<Curve> GetAdditionalCreasesCurves(Toposolid topoSurface)
    {
        PlaneTransformer toposolidData = _toposolidDataStore.GetToposolidData(topoSurface);
        if (toposolidData is null)
        {
            return new List<Curve>();
        }

        return _additionalCreasesStorage
            .GetAdditionalCreases(topoSurface)
            .Select(line => (Curve)line)
            .ToList();
    }

    private IList<Curve> GetAllCreases(TopographySurface topoSurface)
    {
        ThreePointFrame surfaceData = _surfaceDataStore.GetSurfaceData(topoSurface);
        // The same presence check applies to surfaces: without stored data the surface gets no
        // curves at all.
        if (surfaceData is null)
        {
            return new List<Curve>();
        }

        return _lineWriter.WriteLines(topoSurface)
            .Select(line => (Curve)line)
            .ToList();
    }

    private IList<Curve> GetTopoElemCurves(Toposolid toposolid)
    {
        using (SlabShapeEditor editor = toposolid.GetSlabShapeEditor())
        {
            // Creases are read only after the shape editor is enabled, and regenerating makes the
            // document reflect that before reading.
            if (!editor.IsEnabled)
            {
                editor.Enable();
                _doc.Regenerate();
            }

            return editor
                .SlabShapeCreases
                .Cast<SlabShapeCrease>()
                .Where(crease => crease.CreaseType.Equals(SlabShapeCreaseType.UserDrawn))
                .Select(crease => crease.Curve)
                .Where(curve => curve != null)
                .ToList();
        }
    }
}
