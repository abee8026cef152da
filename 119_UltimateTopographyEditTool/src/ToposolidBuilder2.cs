/*
 * Builds topography editing objects (ITopographyElement) for Revit toposolids. CreateFromElementId
 * returns an empty TopographyMeshEditor for an invalid id and null for an element that is not a
 * toposolid. Otherwise the toposolid's stored data decides the source: with stored data, the
 * editor gets the last shape vertices from the point extractor; without it, the editor is built
 * from the top faces of its hosted slabs. CreateFromPoints makes a toposolid from points through
 * the toposolid editor. It then hands the toposolid to the solid factory and assigns the vertex
 * positions to the result. Many private helpers simply pass work to the injected services.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class ToposolidBuilder2 : ToposolidBuilderBase, ITopographyFactory
{
    private readonly IToposolidEditor myToposolidEditor;
    private readonly IToposolidDataStore myToposolidDataStore;
    private readonly IPointExtractor myPointExtractor;
    private readonly IToposolidComparer myToposolidComparer;
    private readonly IRTreeXYZComparer myXYZComparer;
    private readonly IValidatable myValidatable;
    private readonly ISolidFactory mySolidFactory;

    public ToposolidBuilder2(IToposolidEditor toposolidEditor, IToposolidDataStore toposolidDataStore, IPointExtractor pointExtractor, IToposolidComparer toposolidComparer, IRTreeXYZComparer xyzComparer, IValidatable validatable, ISolidFactory solidFactory)
    {
        myToposolidEditor = toposolidEditor;
        myToposolidDataStore = toposolidDataStore;
        myPointExtractor = pointExtractor;
        myToposolidComparer = toposolidComparer;
        myXYZComparer = xyzComparer;
        myValidatable = validatable;
        mySolidFactory = solidFactory;
    }

    public ITopographyElement CreateFromElementId(Document doc, ElementId toposolidElement)
    {
        return GetInitialAvvTransformData(doc, toposolidElement);
    }

    private ITopographyElement GetInitialAvvTransformData(Document doc, ElementId toposolidElement)
    {
        // An invalid id gives an editor with no points rather than null.
        if (toposolidElement.Equals(ElementId.InvalidElementId))
        {
            return new TopographyMeshEditor(new UIDocument(doc), new List<XYZ>(), true, true, UltimateTopographyEditTool.Common.EnumsNS.TopoElemType.Toposolid);
        }

        // The cast yields null for an element that is not a Toposolid, and the overload then
        // returns null.
        Toposolid toposolid = doc.GetElement(toposolidElement) as Toposolid;

        return GetInitialAvvTransformData(toposolid);
    }

    private ITopographyElement GetInitialAvvTransformData(Toposolid toposolid)
    {
        if (toposolid == null)
        {
            return null;
        }
        // Whether the data store holds data for this toposolid decides which source the vertices
        // come from.
        if (myToposolidDataStore.GetToposolidData(toposolid) == null)
        {
            return GetAvvTransformDataFromTopFaceVerticesOfHostedSlabs(toposolid);
        }

        return GetAvvTransformDataFromLastToposolid(toposolid);
    }

    private ITopographyElement GetAvvTransformDataFromLastToposolid(Toposolid toposolid)
    {
        IList<XYZ> lastAvvToposolidShapeVertices = myPointExtractor.GetLastAvvToposolidShapeVertices(toposolid);

        return new TopographyMeshEditor(new UIDocument(toposolid.Document), lastAvvToposolidShapeVertices, true, true, UltimateTopographyEditTool.Common.EnumsNS.TopoElemType.Toposolid);
    }

    /// <summary>
    /// Collects the edges of all top-face loops and keeps only those whose Id occurs once, so an
    /// edge listed by two top faces is dropped. Each kept edge is tessellated, and endpoints shared
    /// by neighbouring edges appear once per edge.
    /// </summary>
    private IList<XYZ> GetTopFaceVerticesOfHostedSlabs(Toposolid toposolid)
    {
        return HostObjectUtils.GetTopFaces(toposolid)
            .Select(toposolid.GetGeometryObjectFromReference)
            .OfType<Face>()
            .SelectMany(face => face.EdgeLoops.Cast<EdgeArray>())
            .SelectMany(edges => edges.Cast<Edge>())
            .GroupBy(edge => edge.Id)
            .Where(group => group.Count() == 1)
            .Select(group => group.First().AsCurve())
            .SelectMany(curve => curve.Tessellate()).ToList();
    }

    private IList<XYZ> AddVerticesToBeCloseToPointsWithGivenTolerance(IList<XYZ> points1,
        IList<XYZ> points2, double tol)
    {
        return myXYZComparer.AddPointsWithTolerance(points1, points2, tol);
    }

    private bool IsC3DTopography()
    {
        return myValidatable.IsValid();
    }

    private IList<XYZ> GetCommonPoints(Toposolid toposolid1, Toposolid toposolid2)
    {
        return myToposolidComparer.CalculateCommonPoints(toposolid1, toposolid2);
    }

    private Toposolid CreateToposolidWithBrep(Document doc, IList<XYZ> surfaceVertices)
    {
        return BuildToposolidWithBrep(doc, surfaceVertices);
    }

    /// <summary>
    /// Joins consecutive points with lines and closes the loop back to the first point; for
    /// example, 4 points give 4 lines, the last from point 3 to point 0. Consecutive points must be
    /// distinct for Line.CreateBound to succeed.
    /// </summary>
    private CurveLoop MakeCurveLoop(List<XYZ> points1)
    {
        IList<Curve> edgesForShape = new List<Curve>();
        for (int i = 0; i < points1.Count; i++)
        {
            int next = i == points1.Count - 1 ? 0 : i + 1;
            XYZ pnt1 = points1[i];
            XYZ pnt2 = points1[next];
            Line line = Line.CreateBound(pnt1, pnt2);
            edgesForShape.Add(line);
        }
        return CurveLoop.Create(edgesForShape);
    }

    private Toposolid CreateInitialToposolid(Document doc, IList<XYZ> surfaceVertices)
    {
        return myToposolidEditor.CreateToposolidFromPoints(doc, surfaceVertices, new List<CurveLoop>());
    }

    private void WriteVerticesInPointsFile(IList<XYZ> points)
    {
        // The file Points.txt in the temp folder is always rebuilt from empty; each point is
        // appended as one "X Y Z" line with culture-invariant numbers.
        string pointsTempFile = Path.Combine(Path.GetTempPath(), "Points.txt");
        if (File.Exists(pointsTempFile))
        {
            File.Delete(pointsTempFile);
        }

        File.Create(pointsTempFile).Dispose();

        foreach (XYZ point in points)
        {
            File.AppendAllText(pointsTempFile, point.X.ToString(CultureInfo.InvariantCulture) + " " + point.Y.ToString(CultureInfo.InvariantCulture) + " " + point.Z.ToString(CultureInfo.InvariantCulture) + "\n");
        }
    }

    /// <summary>
    /// The order is create, wrap, then assign positions. If no toposolid is created, an invalid id
    /// goes on to UpdateToposolid.
    /// </summary>
    public ITopographyElement CreateFromPoints(Document doc, IList<XYZ> surfaceVertices)
    {
        Toposolid toposolid = CreateToposolidFromSurfaceVertices(doc, surfaceVertices);
        ITopographyElement topographyElement = UpdateToposolid(doc, toposolid?.Id ?? ElementId.InvalidElementId);
        AssignPositionOfVerticesInToposolid(topographyElement, surfaceVertices);

        return topographyElement;
    }

    private Toposolid CreateToposolidFromSurfaceVertices(Document doc, IList<XYZ> surfaceVertices)
    {
        return myToposolidEditor.CreateToposolidFromPoints(doc, surfaceVertices, new List<CurveLoop>());
    }

    public ITopographyElement UpdateToposolid(Document doc, ElementId toposolidElementId)
    {
        Toposolid toposolidToTransformFrom = GetToposolidToTransformFrom(doc, toposolidElementId);

        return mySolidFactory.CreateSolid(doc, toposolidToTransformFrom, true);
    }

    private Toposolid GetToposolidToTransformFrom(Document doc, ElementId toposolidId)
    {
        // An invalid id yields null, which is passed on to the solid factory unchanged.
        if (toposolidId.Equals(ElementId.InvalidElementId))
        {
            return null;
        }

        return doc.GetElement(toposolidId) as Toposolid;
    }
}
