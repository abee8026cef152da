/*
 * Handles the boundary of a topography surface mesh and starts the puddle calculation.
 * GetPerimeters keeps the edges used by only one triangle and chains them into closed point loops
 * through BuildNestedBoundary, with a processed set shared across calls. CreateCurveArray,
 * ReducePoints and GetArea turn such a loop into closed lines and measure it, and FillTopoFloor
 * copies surface points onto a floor's slab shape. CalcPuddle, the only public member, opens a
 * transaction, fetches the surface and hands it to PoundCalculator. TopoEdge supplies the
 * direction-blind equality that the grouping and the set depend on.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using e = global::e;
using Autodesk.Revit.DB.Architecture;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.IFC;
using g3;
using MainLogic.GeometryConversion;
using MainLogic.Pound;
using PluginLib.Extensions;
using PluginLib.Utils;

namespace MainLogic.Commands;

public static class TopoCmd
{
    private static IEnumerable<IEnumerable<XYZ>> GetPerimeters(TopographySurface top)
    {
        Mesh mesh = ((Element)top).get_Geometry(new Options()).OfType<Autodesk.Revit.DB.Mesh>().First<Mesh>();
        // Grouping by TopoEdge equality puts an edge shared by two triangles, in either direction,
        // into a group of two, so the groups of one are the boundary edges.
        List<TopoCmd.TopoEdge> list = Enumerable.Range(0, mesh.NumTriangles).Select<int, MeshTriangle>(new Func<int, MeshTriangle>(mesh.get_Triangle)).SelectMany<MeshTriangle, TopoCmd.TopoEdge>((Func<MeshTriangle, IEnumerable<TopoCmd.TopoEdge>>)(tri => (IEnumerable<TopoCmd.TopoEdge>)new TopoCmd.TopoEdge[3]
      {
        new(tri.get_Index(0), tri.get_Vertex(0), tri.get_Index(1), tri.get_Vertex(1)),
        new(tri.get_Index(1), tri.get_Vertex(1), tri.get_Index(2), tri.get_Vertex(2)),
        new(tri.get_Index(2), tri.get_Vertex(2), tri.get_Index(0), tri.get_Vertex(0))
      })).GroupBy<TopoCmd.TopoEdge, TopoCmd.TopoEdge, TopoCmd.TopoEdge>((Func<TopoCmd.TopoEdge, TopoCmd.TopoEdge>) (edge => edge), (Func<TopoCmd.TopoEdge, TopoCmd.TopoEdge>) (edge => edge)).Where<IGrouping<TopoCmd.TopoEdge, TopoCmd.TopoEdge>>((Func<IGrouping<TopoCmd.TopoEdge, TopoCmd.TopoEdge>, bool>)(g => g.Count<TopoCmd.TopoEdge>() == 1)).Select<IGrouping<TopoCmd.TopoEdge, TopoCmd.TopoEdge>, TopoCmd.TopoEdge>((Func<IGrouping<TopoCmd.TopoEdge, TopoCmd.TopoEdge>, TopoCmd.TopoEdge>) (g => g.Key)).ToList<TopoCmd.TopoEdge>();
        // Grows across BuildNestedBoundary calls; the outer loop ends once it holds every boundary
        // edge.
        HashSet<TopoCmd.TopoEdge> processed = new HashSet<TopoCmd.TopoEdge>();
        int total = list.Count;
        List<IEnumerable<XYZ>> perimeters = new List<IEnumerable<XYZ>>();
        while (processed.Count < total)
        {
            list.RemoveAll(new Predicate<TopoCmd.TopoEdge>(processed.Contains));
            perimeters.Add(TopoCmd.BuildNestedBoundary((IList<TopoCmd.TopoEdge>) list, processed));
        }
        return perimeters.Where<IEnumerable<XYZ>>((Func<IEnumerable<XYZ>, bool>)(points => points.Count<XYZ>() > 3));
    }

    private static IEnumerable<XYZ> BuildNestedBoundary(
      IList<TopoCmd.TopoEdge> edges,
      HashSet<TopoCmd.TopoEdge> processed)
    {
        List<XYZ> boundary = new List<XYZ>(edges.Count);
        // The walk begins at Index1 and first leaves along another edge, so this edge's Vertex2 is
        // reached last, closing the loop.
        uint current = edges.First<TopoCmd.TopoEdge>().Index1;
        boundary.Add(edges.First<TopoCmd.TopoEdge>().Vertex1);
        int start = processed.Count;
        processed.Add(edges.First<TopoCmd.TopoEdge>());
        // The count check covers the edges added during this walk, so the walk also stops once every edge
        // has been used.
        while (processed.Count - start < edges.Count)
        {
            // Takes the first unused edge touching current at either end, reversing it when Index2
            // matches. Example: (1,2), (3,2), (3,1) from 1 gives (3,1) reversed to 3, then (3,2)
            // forward to 2, then none, returning points 1, 3, 2.
            TopoCmd.TopoEdge next = edges.Where<TopoCmd.TopoEdge>((Func<TopoCmd.TopoEdge, bool>) (edge => !processed.Contains(edge))).FirstOrDefault<TopoCmd.TopoEdge>((Func<TopoCmd.TopoEdge, bool>) (edge => edge.Index1 == current || edge.Index2 == current));
            if (next == null)
                return (IEnumerable<XYZ>) boundary;
            processed.Add(next);
            bool forward = next.Index1 == current;
            current = forward ? next.Index2 : next.Index1;
            XYZ xyz = forward ? next.Vertex2 : next.Vertex1;
            boundary.Add(xyz);
        }
        return (IEnumerable<XYZ>) boundary;
    }

    private static CurveArray CreateCurveArray(IList<XYZ> vertices, double delta)
    {
        CurveArray curveArray = new CurveArray();
        IList<XYZ> points = TopoCmd.ReducePoints(vertices, delta);
        for (int index = 0; index < points.Count - 1; ++index)
            curveArray.Append((Curve) Line.CreateBound(points[index], points[index + 1]));
        curveArray.Append((Curve) Line.CreateBound(points.Last<XYZ>(), points.First<XYZ>()));
        return curveArray;
    }

    /// <summary>
    /// Keeps the first vertex, then each vertex more than delta from the last kept point (not from
    /// its input neighbour); the first vertex meets itself at length zero and is not added twice.
    /// </summary>
    private static IList<XYZ> ReducePoints(IList<XYZ> vertices, double delta)
    {
        List<XYZ> xyzList = new List<XYZ>()
        {
          vertices.First<XYZ>()
        };
        foreach (XYZ xyz in (IEnumerable<XYZ>) vertices)
        {
            if ((xyz - xyzList.Last<XYZ>()).GetLength() > delta)
                xyzList.Add(xyz);
        }
        // Trailing points within delta of the first are dropped so the closing segment is not that
        // short. Example, delta 1: (0,0), (0.5,0), (2,0), (2,0.5), (0.3,0) keeps (0,0), (2,0),
        // (0.3,0), then drops (0.3,0), which is 0.3 from the start.
        while (xyzList.Count > 1 && (xyzList.Last<XYZ>() - xyzList.First<XYZ>()).GetLength() < delta)
            xyzList.Remove(xyzList.Last<XYZ>());
        return (IList<XYZ>) xyzList;
    }

    private static double GetArea(CurveArray array)
    {
        return ExporterIFCUtils.ComputeAreaOfCurveLoops((IList<CurveLoop>) new List<CurveLoop>()
        {
            CurveLoop.Create((IList<Curve>) ((IEnumerable) array).OfType<Curve>().ToList<Curve>())
        });
    }

    private static void FillTopoFloor(Floor floor, TopographySurface top)
    {
        foreach (XYZ point in top.GetPoints())
            floor.SlabShapeEditor.DrawPoint(point);
    }

    public static void CalcPuddle(UIDocument uiDoc)
    {
        Document document = uiDoc.Document;
        using (document.StartTransaction(e.a(672160749), PluginLib.Transact.TrAction.Commit))
        {
            PluginLib.Glob.Init(uiDoc);
            // The as-cast gives null both when no element has this id and when it is not a
            // TopographySurface; either way nothing is calculated.
            TopographySurface topoElement = document.GetElement(new ElementId(1577751)) as TopographySurface;
            if (topoElement == null)
                return;
            global::a.ap<Mesh>(topoElement.GetAllMeshes((View) null, false));
            PoundCalculator poundCalculator = new PoundCalculator(topoElement);
            poundCalculator.CalculatePound();
        }
    }

    /// <summary>
    /// An undirected mesh edge; equality looks only at the two indices, in either order.
    /// </summary>
    private sealed class TopoEdge(uint index1, XYZ pt1, uint index2, XYZ pt2)
    {
        public uint Index1 => index1;

        public uint Index2 => index2;

        public XYZ Vertex1 => pt1;

        public XYZ Vertex2 => pt2;

        private bool Equals(TopoCmd.TopoEdge other)
        {
            return ((int) this.Index1 == (int) other.Index1 && (int) this.Index2 == (int) other.Index2 || (int) this.Index1 == (int) other.Index2 && (int) this.Index2 == (int) other.Index1) ? true : false;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (object.ReferenceEquals((object) this, obj))
                return true;
            return obj.GetType() == this.GetType() && this.Equals((TopoCmd.TopoEdge) obj);
        }

        /// <summary>
        /// The index product is the same in both directions, matching Equals: (3,5) and (5,3) both
        /// give 15 * 397. Other edges with equal products collide, and Equals separates them.
        /// </summary>
        public override int GetHashCode() => (int) (this.Index1 * this.Index2) * 397;
    }
}
