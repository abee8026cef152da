/*
 * Turns boundary curves into a height-adjusted mesh. A floor is built from the curves inside a
 * sub-transaction that is then rolled back, and its bottom faces are triangulated. Each triangle's
 * vertices then get Z values from the parameter calculator before the mesh builder joins the
 * faces. Control runs from GenerateMesh through SBoundaryCurves2Mesh and Curves2Mesh, then through
 * Mesh2Faces for each triangle. A Revit SubTransaction needs an open transaction on the document,
 * so GenerateMesh must be called inside one.
 */
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

using UltimateTopographyEditTool.Tools;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class FloorMeshBuilder : IMeshGenerator
{
    private readonly IParameterCalculator parameterCalculator;

    private readonly IMeshBuilder meshBuilder;

    public FloorMeshBuilder(IParameterCalculator parameterCalculator, IMeshBuilder meshBuilder)
    {
        this.parameterCalculator = parameterCalculator;
        this.meshBuilder = meshBuilder;
    }

    public Mesh GenerateMesh(Document doc, IList<Curve> curveList)
    {
        // The meshes are read before the rollback, so the temporary floor, and any level created
        // for it, do not stay in the document.
        IList<Mesh> meshList = this.SBoundaryCurves2Mesh(doc, curveList);
        IList<TessellatedFace> meshFaces = this.Mesh2Faces(meshList, curveList);
        Mesh result = this.meshBuilder.BuildMesh(meshFaces);
        return result;
    }

    private IList<TessellatedFace> Mesh2Faces(IList<Mesh> meshList, IList<Curve> curveList)
    {
        List<TessellatedFace> meshFaces = meshList.SelectMany(mesh => this.Mesh2Face(mesh, curveList)).ToList();
        return meshFaces;
    }

    private IEnumerable<TessellatedFace> Mesh2Face(Mesh mesh, IList<Curve> curveList)
    {
        // One height per mesh vertex, in the same order as mesh.Vertices; a null height marks a
        // vertex with no value.
        IList<double?> heights = this.parameterCalculator.CalculateParameters(mesh.Vertices, curveList);
        List<TessellatedFace> meshFaces = Enumerable.Range(0, mesh.NumTriangles).Select(mesh.get_Triangle)
                                                    .Select(t => this.MeshTriangle2Face(t, heights))
                                                    .Where(p => p != null).ToList();
        return meshFaces;
    }

    private TessellatedFace MeshTriangle2Face(MeshTriangle t, IList<double?> heights)
    {
        // Heights are looked up by each corner's vertex index. For example, corners 4, 7 and 9,
        // where index 7 is null, make this return null, and Where then drops the triangle.
        List<double?> zValues = Enumerable.Range(0, 3).Select(t.get_Index).Select(i => heights[(int)i]).ToList();
        bool isInvalidFace = zValues.Any(z => z == null);
        if (isInvalidFace) return null;

        // X and Y come from the triangulated floor and Z from the calculated heights, so the face
        // follows the computed surface instead of the flat floor.
        List<XYZ> trianglePoints = Enumerable.Range(0, 3).Select(t.get_Vertex).Select((p, i) =>
                                   {
                                       double zValue = zValues[i].Value;
                                      
                                      return new XYZ(p.X, p.Y, zValue);
                                   })
                                   .ToList();
        TessellatedFace result = new TessellatedFace(trianglePoints, ElementId.InvalidElementId);
        return result;
    }

    private IList<Mesh> SBoundaryCurves2Mesh(Document doc, IList<Curve> curveList)
    {
        SubTransaction transaction = new SubTransaction(doc);

        try
        {
            transaction.Start();

            IList<Mesh> result = this.Curves2Mesh(doc, curveList);

            // Rolled back rather than committed, because only the triangulated geometry is needed.
            transaction.RollBack();

            return result;
        }
        finally
        {
            // Runs even when an exception skips the RollBack call.
            transaction.Dispose();
        }
    }

    private IList<Mesh> Curves2Mesh(Document doc, IList<Curve> curves)
    {
        IList<CurveLoop> curveLoops = this.GetCurveLoopList(curves);
        Level level = this.GetFloorLevel(doc);
        Floor floor = Floor.Create(doc, curveLoops, doc.GetDefaultElementTypeId(ElementTypeGroup.FloorType), level.Id);

        // The new floor has no geometry to read until the document is regenerated.
        doc.Regenerate();

        List<Mesh> result = HostObjectUtils.GetBottomFaces(floor).Select(floor.GetGeometryObjectFromReference).Where(p => p != null).Cast<Face>().Select(p => p.Triangulate()).ToList();
        
        return result;
    }

    private Level GetFloorLevel(Document doc)
    {
        // Takes the first level found, or creates one at elevation 0 when the document has none.
        Level result = this.GetExistingLevel(doc) ?? this.CreateLevel(doc);
        return result;
    }

    private Level CreateLevel(Document doc)
    {
        Level result = Level.Create(doc, 0);
        return result;
    }

    private Level GetExistingLevel(Document doc)
    {
        IEnumerable<Level> levelList = new FilteredElementCollector(doc).OfClass(typeof(Level)).Cast<Level>();
        Level result = levelList.FirstOrDefault();
        return result;
    }

    private IList<CurveLoop> GetCurveLoopList(IList<Curve> curveList)
    {
        // Only bound curves are kept before ordering; each ordered group becomes one CurveLoop,
        // and Floor.Create uses these loops as the floor's boundary.
        List<CurveLoop> curveLoops = GeomUtils.OrderCurves2(GeomUtils.FlatCurves(curveList)
                                                                     .Where(c => c.IsBound).ToList())
                                         .Select(CurveLoop.Create).ToList();
        return curveLoops;
    }
}
