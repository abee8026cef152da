/*
 * Creates and edits Toposolids with the Revit API, taking the type id and level from the element
 * editor and handing created points to the point writer. Most public methods set the document
 * field from their argument or the source element, but FindToposolid and BuildToposolid use
 * whatever document Initialize or an earlier call left there. CreateToposolidFromPoints with
 * points first picks a route: with no curve loops it tries point-only creation and falls back to
 * CreateBoundary. Otherwise it tries loops plus points, and on any exception creates from the
 * loops alone and then applies the points with EditExistingShape.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class ToposolidBuilder : IToposolidEditor
{
    private readonly IToposolidComparer toposolidComparer;
    private readonly IElementEditor elementEditor;
    private readonly IElementPointProvider elementPointProvider;
    private readonly IPointWriter pointWriter;
    private readonly IPointPathBuilder pointPathBuilder;
    private Document document;

    public ToposolidBuilder(IToposolidComparer toposolidComparer, IElementEditor elementEditor,
        IElementPointProvider elementPointProvider, IPointWriter pointWriter,
        IPointPathBuilder pointPathBuilder)
    {
        this.toposolidComparer = toposolidComparer;
        this.elementEditor = elementEditor;
        this.elementPointProvider = elementPointProvider;
        this.pointWriter = pointWriter;
        this.pointPathBuilder = pointPathBuilder;
    }

    public void Initialize(UIApplication uiApplication)
    {
        document = uiApplication.ActiveUIDocument.Document;
    }

    /// <summary>
    /// Builds a new Toposolid from the source's boundary points, using the editor's type and level
    /// rather than the source's own.
    /// </summary>
    public Toposolid GetToposolid(Toposolid toposolid)
    {
        GetDocument(toposolid);
        var vertices = GetPoints(toposolid);
        var topographyTypeId = elementEditor.GetToposolidTypeId();
        var levelId = elementEditor.GetToposolidTypeId().GetLevelId();
        var newToposolid = Toposolid.Create(document, vertices, topographyTypeId, levelId);
        pointWriter.WritePoints(newToposolid, vertices);
        document.Regenerate();
        return newToposolid;
    }

    private IList<XYZ> GetPoints(Toposolid toposolid)
    {
        return elementPointProvider.GetBoundaryPoints(toposolid);
    }

    /// <summary>
    /// Example: source 5, target 1 gives target 5; source 0, target 3 gives target 2; a target
    /// below 1, including -1 for a missing parameter, is left unchanged.
    /// </summary>
    private void CopyParamData(Toposolid topographyFrom, Toposolid topographyTo)
    {
        var oldType1 = GetType(topographyFrom);
        if (GetType(topographyTo) < 1)
        {
            return;
        }

        if (oldType1 < 1)
        {
            SetType(topographyTo, 2);
            return;
        }

        SetType(topographyTo, oldType1);
    }

    private int GetType(Element clone)
    {
        // Returns -1 when the element has no such parameter.
        return clone.get_Parameter(BuiltInParameter.TOPO_SOLID_TYPE)?.AsInteger() ?? -1;
    }

    private void SetType(Element clone, int i)
    {
        clone.get_Parameter(BuiltInParameter.TOPO_SOLID_TYPE)?.Set(i);
    }

    /// <summary>
    /// Returns null when creation throws or when the created shape's vertices do not match the
    /// input points; in the latter case the new element is deleted first.
    /// </summary>
    public Toposolid TryCreateToposolid(Document uiddocument, IList<XYZ> xyzs)
    {
        document = uiddocument;
        var toposolidTypeId = GetBaseTopographyTypeId();
        var topographyType = document.GetElement(toposolidTypeId) as ToposolidType;
        var levelId = elementEditor.GetToposolidTypeId().GetLevelId();
        var topography = CreateToposolid(xyzs, topographyType, levelId);
        if (topography == null)
        {
            return null;
        }

        if (!TopographyPointsCloseEnough(topography, xyzs))
        {
            document.Delete(topography.Id);
            return null;
        }

        return topography;
    }

    private bool TopographyPointsCloseEnough(Toposolid toposolid, IList<XYZ> xyzs)
    {
        // Enables the editor if needed, which changes the toposolid before its vertices are read.
        var midEditor = toposolid.GetSlabShapeEditor();
        if (!midEditor.IsEnabled)
        {
            midEditor.Enable();
            toposolid.Document.Regenerate();
        }

        var topoVertices = midEditor.SlabShapeVertices.Cast<SlabShapeVertex>().Select(vertex => vertex.Position)
            .ToList();

        // Any point returned by the path builder counts as a mismatch between the created vertices
        // and the requested points.
        return !pointPathBuilder.BuildPath(topoVertices, xyzs, false, 1e-05).Any();
    }

    private ElementId GetBaseTopographyTypeId()
    {
        return elementEditor.GetToposolidTypeId();
    }

    public Toposolid CreateToposolid(Document uiddocument, IList<CurveLoop> mainBoundary)
    {
        document = uiddocument;
        var toposolidTypeId = elementEditor.GetToposolidTypeId();
        var toposolidType = document.GetElement(toposolidTypeId) as ToposolidType;
        var levelId = elementEditor.GetToposolidTypeId().GetLevelId();
        // A missing type passes InvalidElementId to Toposolid.Create instead of failing on the
        // null.
        return Toposolid.Create(document, mainBoundary, toposolidType?.Id ?? ElementId.InvalidElementId,
            levelId);
    }

    public Toposolid CreateToposolidFromPoints(Document doc, IList<CurveLoop> allCurveLoops,
        IList<XYZ> selectedXyzsForShapeEditor)
    {
        document = doc;
        var toposolidTypeId = elementEditor.GetToposolidTypeId();
        var toposolidType = document.GetElement(toposolidTypeId) as ToposolidType;
        var levelId = elementEditor.GetToposolidTypeId().GetLevelId();
        var createdToposolid = Toposolid.Create(document, allCurveLoops, selectedXyzsForShapeEditor,
            toposolidType?.Id ?? ElementId.InvalidElementId, levelId);
        pointWriter.WritePoints(createdToposolid, selectedXyzsForShapeEditor);
        return createdToposolid;
    }

    public void MergeToposolids(Toposolid topoFrom, Toposolid topoTo)
    {
        // Points are taken from the comparison before the target is edited, and the type parameter
        // is copied last.
        var points = GetVerticesFromToposolid(topoFrom, topoTo);
        EditExistingShape(topoTo, points);
        CopyParamData(topoFrom, topoTo);
    }

    /// <summary>
    /// Always creates a new Toposolid over the fixed unit square in the stored document; it does
    /// not search existing elements.
    /// </summary>
    public Toposolid FindToposolid(ElementId toposolidTypeId)
    {
        var levelId = elementEditor.GetToposolidTypeId().GetLevelId();
        var curveLoops = GetCurveLoops();
        var toposolid = Toposolid.Create(document, curveLoops, toposolidTypeId, levelId);
        return toposolid;
    }

    public Toposolid CreateToposolidFromPoints(Document doc, IList<XYZ> xyzsForShapeEditor,
        IList<CurveLoop> curveLoops)
    {
        document = doc;
        if (!curveLoops.Any())
        {
            return CreateToposolidForShapeEditorXyzs(xyzsForShapeEditor);
        }

        // Any exception from the combined creation triggers the boundary-then-edit fallback.
        try
        {
            return CreateToposolidWithCurveLoopAndPoints(xyzsForShapeEditor, curveLoops);
        }
        catch
        {
            return CreateToposolidWithBoundaryCurveLoops(xyzsForShapeEditor, curveLoops);
        }
    }

    public Toposolid BuildToposolid(IList<XYZ> xyzs)
    {
        // The TopographySurface only serves as the source for the conversion and is deleted once
        // the Toposolid exists and its points are written.
        var topographySurface = TopographySurface.Create(document, xyzs);
        var toposolidTypeId = GetBaseTopographyTypeId();
        var levelId = elementEditor.GetToposolidTypeId().GetLevelId();
        var toposolid = Toposolid.CreateFromTopographySurface(document, topographySurface.Id, toposolidTypeId,
            levelId);
        pointWriter.WritePoints(toposolid, xyzs);
        document.Delete(topographySurface.Id);
        return toposolid;
    }

    private Toposolid CreateToposolidWithBoundaryCurveLoops(IList<XYZ> xyzsForShapeEditor,
        IList<CurveLoop> curveLoopList)
    {
        var toposolid = CreateToposolid(document, curveLoopList);
        if (toposolid == null)
        {
            return null;
        }

        EditExistingShape(toposolid, xyzsForShapeEditor);
        return toposolid;
    }

    private Toposolid CreateToposolidWithCurveLoopAndPoints(IList<XYZ> points, IList<CurveLoop> curveLoopList)
    {
        return CreateToposolidFromPoints(document, curveLoopList, points);
    }

    private Toposolid CreateToposolidForShapeEditorXyzs(IList<XYZ> xyzs)
    {
        return TryCreateToposolid(document, xyzs) ?? CreateBoundary(document, xyzs);
    }

    private IList<CurveLoop> GetCurveLoops()
    {
        // Corners of a unit square in counter-clockwise order, closed by joining the last corner
        // back to the first.
        var pointsInXyPlane = new List<XYZ> { XYZ.Zero, XYZ.BasisX, new(1, 1, 0), XYZ.BasisY };
        var lines = new List<Line>();
        for (var i = 0; i < pointsInXyPlane.Count; i++)
        {
            var nextIndex = i == pointsInXyPlane.Count - 1 ? 0 : i + 1;
            lines.Add(Line.CreateBound(pointsInXyPlane[i], pointsInXyPlane[nextIndex]));
        }

        return new List<CurveLoop> { CurveLoop.Create(lines.Cast<Curve>().ToList()) };
    }

    private void SetVertices(SlabShapeEditor shapeEditor, IList<XYZ> pointsToCopyFrom)
    {
        foreach (var xyz in pointsToCopyFrom)
        {
            // Draws one point at a time, whereas AddPoints passes the whole list in a single call.
            shapeEditor.DrawPoint(xyz);
        }
    }

    private void AddPoints(SlabShapeEditor shapeEditor, IList<XYZ> pointsToCopyFrom)
    {
        shapeEditor.AddPoints(pointsToCopyFrom);
    }

    private IList<XYZ> GetVerticesFromToposolid(Toposolid from, Toposolid to)
    {
        return toposolidComparer.CompareToposolids(from, to);
    }

    private Toposolid CreateToposolid(IList<XYZ> verticesInUnits, ToposolidType topographyType, ElementId levelId)
    {
        try
        {
            // A null type makes the Id access throw, which is caught like any creation failure and
            // yields null.
            var toposolid = Toposolid.Create(document, verticesInUnits, topographyType.Id, levelId);
            pointWriter.WritePoints(toposolid, verticesInUnits);
            return toposolid;
        }
        catch
        {
            return null;
        }
    }

    private void GetDocument(Toposolid topographyFrom)
    {
        document = topographyFrom.Document;
    }
}
