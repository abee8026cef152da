/*
 * Turns each FloorData into a toposolid through a fixed sequence of steps. The factory creates the
 * toposolid, and a null result skips that floor. Its shape vertices are then raised to the floor's
 * top faces, mapped parameters are copied from the floor, its type is switched, and FloorLinker
 * aligns it to the original floor. Convert stores the document and hands it to the type holder
 * before the loop, and asks the type holder to delete its type only after every floor is
 * processed.
 */
using FloorToToposolidConverter.Entities.RectangleCreatorNS;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

internal sealed class ToposolidConverter : IElementCleaner
{
    private const BuiltInParameter HeightOffsetParameter = (BuiltInParameter)(-1155255);

    private readonly ElementCopier _elementCopier;
    private readonly IToposolidFactory _toposolidFactory;
    private readonly CurveFilter _curveFilter;
    private readonly ElevationSampler _elevationSampler;
    private readonly IRectangleCreator _rectangleCreator;
    private readonly FloorLinker _floorLinker;
    private readonly IToposolidTypeHolder _typeHolder;
    private Document _doc;
    public ToposolidConverter(ElementCopier elementCopier,
        IToposolidFactory toposolidFactory,
        CurveFilter curveFilter,
        ElevationSampler elevationSampler,
        IRectangleCreator rectangleCreator,
        FloorLinker floorLinker,
        IToposolidTypeHolder typeHolder)
    {
        _elementCopier = elementCopier;
        _toposolidFactory = toposolidFactory;
        _curveFilter = curveFilter;
        _elevationSampler = elevationSampler;
        _rectangleCreator = rectangleCreator;
        _floorLinker = floorLinker;
        _typeHolder = typeHolder;
    }

    public void Convert(Document doc, IList<FloorData> floorToProfileConvertParams)
    {
        SetFields(doc);
        ExecuteInSubTransaction(floorToProfileConvertParams);
        _typeHolder.DeleteType();
    }

    private void ExecuteInSubTransaction(IList<FloorData> floorToProfileConvertParams)
    {
        foreach (FloorData floorParams in floorToProfileConvertParams)
        {
            ExecuteConvert(floorParams);
        }
    }

    private void ExecuteConvert(FloorData floorParams)
    {
        Toposolid toposolid = GetToposolid(floorParams);
        if(toposolid == null)
            return;
        ChangeProfile(toposolid, floorParams);
        CopyToposolidMappedParameters(toposolid, floorParams);
        SetProperties(toposolid, floorParams);
        AddOpenings(toposolid, floorParams);
    }

    private void AddOpenings(Toposolid toposolid, FloorData floorParams)
    {
        Floor baseFloor = _doc.GetElement(floorParams.GetFloorId()) as Floor;
        _floorLinker.AlignToFloor(toposolid, baseFloor);
    }

    private void SetProperties(Toposolid toposolid, FloorData floorParams)
    {
        // The type changes only after the vertex edits and the parameter copy, using the type id
        // carried by FloorData.
        toposolid.ChangeTypeId(floorParams.GetTypeId());

    }


    private void ChangeProfile(Toposolid toposolid, FloorData floorParams)
    {
        IList<XYZ> profilePoints = GetProfilePoint(toposolid);
        IList<XYZ> newProfilePoints = floorParams.GetBoundaryPoints();
        // Deduplicate receives the floor boundary points, the current vertex positions and a 1e-05
        // tolerance; an empty result leaves the shape unchanged.
        IList<XYZ> closestPoints = _curveFilter.Deduplicate(newProfilePoints, profilePoints, false, 1e-05);
        if (!closestPoints.Any())
            return;
        IList<Face> slabFaces = floorParams.GetTopFaces();
        // One nullable altitude comes back per point; null entries are dropped below along with
        // null points.
        IList<double?> intersectedFaceAltitudes = _elevationSampler.CalculateFaceDistances(closestPoints, slabFaces);
        // Indexes are kept only where both the altitude and the point are non-null, so
        // selectedPnts and selectedAltitudes stay paired by position.
        var indexesToUpdate = intersectedFaceAltitudes
            .Select((value, index) => (value, index))
            .Where(t => t.value != null)
            .Where(t => closestPoints[t.index] != null)
            .Select(t => t.index)
            .ToList();
        if (!indexesToUpdate.Any())
            return;
        List<XYZ> selectedPnts = closestPoints.Where((pnt, index) => indexesToUpdate.Contains(index)).ToList();
        List<double> selectedAltitudes = intersectedFaceAltitudes
            .Where((dval, index) => indexesToUpdate.Contains(index))
            .Select(dval => dval.Value)
            .ToList();
        ChangeVertexes(toposolid, selectedPnts, selectedAltitudes);
    }

    private void ChangeVertexes(Toposolid toposolid, List<XYZ> selectedPnts, List<double> selectedAltitudes)
    {
        if (!selectedPnts.Any())
            return;
        // Altitudes are absolute, so each is turned into an offset from the level elevation plus
        // the height offset. Example: a level at 10, an offset of 0.5 and an altitude of 12 give a
        // vertex offset of 1.5.
        double baseLevel = GetBaseLevel(toposolid);
        SlabShapeEditor slabShapeEditor = toposolid.GetSlabShapeEditor();
        try
        {
            EnableSlabShapeEditor(slabShapeEditor);
            RTree.RTree<SlabShapeVertex> slabShapeVertexTree = CreateSlabShapeVertexTree(slabShapeEditor);
            for (int i = 0; i < selectedPnts.Count; i++)
            {
                // A point with no vertex inside its search rectangle is skipped.
                SlabShapeVertex selectedVertex = GetSelectedVertex(slabShapeVertexTree, selectedPnts[i]);
                if (selectedVertex == null)
                    continue;
                slabShapeEditor.ModifySubElement(selectedVertex, (selectedAltitudes[i] - baseLevel));
            }
        }
        finally
        {
            // The editor is disposed even when a modification throws.
            slabShapeEditor?.Dispose();
        }

    }

    private SlabShapeVertex GetSelectedVertex(RTree.RTree<SlabShapeVertex> tree, XYZ selectedPntEl)
    {
        // A rectangle of size 0.001 is built around the point; the R-tree returns the vertices it
        // touches, and the nearest one in 3D is taken, or null if there is none.
        var rectangle = _rectangleCreator.GetRectangle(selectedPntEl, 0.001, false); 
        SlabShapeVertex selectedVertex = tree.Intersects(rectangle)
            .OrderBy(v => v.Position.DistanceTo(selectedPntEl))
            .FirstOrDefault();
        return selectedVertex;
    }

    private RTree.RTree<SlabShapeVertex> CreateSlabShapeVertexTree(SlabShapeEditor slabShapeEditor)
    {
        List<SlabShapeVertex> vertices = slabShapeEditor.SlabShapeVertices.Cast<SlabShapeVertex>().ToList();
        var tree = _rectangleCreator.GetTree(vertices);
        return tree;
    }

    private void EnableSlabShapeEditor(SlabShapeEditor slabShapeEditor)
    {
        if (slabShapeEditor.IsEnabled)
            return;
        slabShapeEditor.Enable(); 
        // Regenerate so the newly enabled editor exposes its vertices.
        _doc.Regenerate();
    }

    private double GetBaseLevel(Toposolid toposolid)
    {
        Level level = _doc.GetElement(toposolid.LevelId) as Level;
        // The level and the height offset parameter must exist; if either is missing, this throws
        // NullReferenceException.
        double levelElevation = level.ProjectElevation;
        double offset = toposolid.get_Parameter(HeightOffsetParameter).AsDouble();
        return levelElevation + offset;
    }

    private IList<XYZ> GetProfilePoint(Toposolid toposolid)
    {
        SlabShapeEditor slabShapeEditor = toposolid.GetSlabShapeEditor();
        if (!slabShapeEditor.IsEnabled)
        {
            slabShapeEditor.Enable();
            _doc.Regenerate();
        }

        // Positions are read before any vertex is modified, giving the existing profile that
        // Deduplicate compares against.
        var profilePoints = slabShapeEditor.SlabShapeVertices.Cast<SlabShapeVertex>().Select(v => v.Position)
            .ToList();
        return profilePoints;
    }

    private void CopyToposolidMappedParameters(Toposolid toposolid, FloorData floorParams)
    {
        Element floor = _doc.GetElement(floorParams.GetFloorId());
        _elementCopier.Copy(floor, toposolid);
    }

    private Toposolid GetToposolid(FloorData floorParams)
    {
        return _toposolidFactory.Create(_doc, floorParams);
    }

    private void SetFields(Document doc)
    {
        _doc = doc;
        // The type holder gets the same document before any conversion uses it.
        _typeHolder.SetDocument(_doc);
    }
}
