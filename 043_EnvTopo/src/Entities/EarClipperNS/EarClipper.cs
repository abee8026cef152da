/*
 * Splits a closed ring of mesh points into triangles by repeatedly cutting off one vertex together
 * with its two neighbours. Triangulate computes a value for each vertex from the flat edge
 * directions meeting there. On each pass it picks a candidate vertex, emits the triangle that
 * vertex forms, and removes the vertex from both the point list and the value list. It then
 * recomputes the values of the two neighbours so both lists stay aligned. The caller's point list
 * is shrunk in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using EnvTopo;
using EnvTopo.GeometryEntities;
using EnvTopo.GeometryEntities.ResultingSurfaceIoC.Utils;

using MeshTriangle = EnvTopo.GeometryEntities.MeshTriangle;

namespace EnvTopo.Entities.EarClipperNS;

internal class EarClipper
{
    /// <summary>
    /// Revit document used only by DrawTags to place text notes.
    /// </summary>
    private readonly Document _doc;

    public EarClipper(Document doc)
    {
        this._doc = doc;
    }

    /// <summary>
    /// Returns n - 2 triangles for n points: n - 3 are cut off in the loop and one is formed from
    /// the three points left. For example, 6 points give 3 loop passes and 4 triangles. If any pass
    /// finds no candidate, the whole result is an empty list rather than a partial one.
    /// </summary>
    public IList<MeshTriangle> Triangulate(IList<MeshPoint> meshPoints, EnvMesh envMesh)
    {
        IList<double> values;
        if (meshPoints.Count == 3)
            return (IList<MeshTriangle>) new List<MeshTriangle>()
            {
                new MeshTriangle(meshPoints, envMesh)
            };
        List<MeshTriangle> meshTriangleList = new List<MeshTriangle>();
        // One point is removed per pass, so this many passes leave exactly three points.
        int count = meshPoints.Count<MeshPoint>() - 3;
        values = this.CalculateValues(meshPoints);
        for (int index = 0; index < count; ++index)
        {
            int? indexToRemoveByAreaRate = this.GetIndexToRemoveByAreaRate(values, meshPoints, envMesh);
            // FirstOrDefault on an empty candidate sequence yields a default tuple whose index is
            // null.
            if (!indexToRemoveByAreaRate.HasValue)
                return (IList<MeshTriangle>) new List<MeshTriangle>();
            MeshTriangle triangle = this.GetTriangle(indexToRemoveByAreaRate.Value, meshPoints, envMesh);
            this.RemovePoint(indexToRemoveByAreaRate.Value, meshPoints, values);
            meshTriangleList.Add(triangle);
        }
        // By now meshPoints holds only the three remaining points.
        MeshTriangle meshTriangle = new MeshTriangle(meshPoints, envMesh);
        meshTriangleList.Add(meshTriangle);
        return (IList<MeshTriangle>) meshTriangleList;
    }

    /// <summary>
    /// Places a text note at each point, labelled with its position in the list, in the active view
    /// with the default text note type.
    /// </summary>
    private void DrawTags(List<EnvPoint> points)
    {
        for (int index = 0; index < points.Count; ++index)
            TextNote.Create(this._doc, this._doc.ActiveView.Id, points[index].ToXYZ(), 0.1, index.ToString(), this._doc.GetDefaultElementTypeId(ElementTypeGroup.TextNoteType));
    }

    /// <summary>
    /// The neighbour indices are taken before removal, so any that lay after the removed index
    /// shift down by one. For example, with 5 points, removing index 0 gives neighbours 4 and 1,
    /// which become 3 and 0.
    /// </summary>
    private void RemovePoint(int indexToRemove, IList<MeshPoint> points, IList<double> values)
    {
        int count = indexToRemove != 0 ? indexToRemove - 1 : points.Count - 1;
        int num = indexToRemove != points.Count - 1 ? indexToRemove + 1 : 0;
        if (count > indexToRemove)
            --count;
        if (num > indexToRemove)
            --num;
        points.RemoveAt(indexToRemove);
        values.RemoveAt(indexToRemove);
        foreach (int index in new List<int>() { count, num })
            values[index] = this.RecalculateValueAtIndex(index, points);
    }

    /// <summary>
    /// The triangle is ordered previous, chosen, next, wrapping around at both ends of the list.
    /// </summary>
    private MeshTriangle GetTriangle(int index, IList<MeshPoint> points, EnvMesh envMesh)
    {
        int index1 = index != 0 ? index - 1 : points.Count - 1;
        MeshPoint point1 = points[index1];
        int index2 = index != points.Count - 1 ? index + 1 : 0;
        MeshPoint point2 = points[index2];
        MeshPoint point3 = points[index];
        return new MeshTriangle(new List<MeshPoint>() { point1, point3, point2 }, envMesh);
    }

    private int? GetIndexToRemoveByAreaRate(IList<double> values, IList<MeshPoint> points, EnvMesh envMesh)
    {
        // Keeps vertices with a positive value whose triangle holds no other point, then takes the
        // one with the lowest area rate.
        return values.Select<double, (double, int?)>((s, index) => (s, new int?(index))).Where<(double, int?)>(x => x.Item1 > 0.0).Where<(double, int?)>(x => this.DoesNotContainOtherPoints(x.Item2.Value, points, envMesh)).OrderBy<(double, int?), double>(x => this.GetAreaRate(x.Item2.Value, points, envMesh)).FirstOrDefault<(double, int?)>().Item2;
    }

    /// <summary>
    /// Measures how far the ratio of the cut triangle's area to the area enclosed by the other
    /// points lies from 0.5; smaller values are preferred.
    /// </summary>
    private double GetAreaRate(int index, IList<MeshPoint> points, EnvMesh envMesh)
    {
        int index1 = index != 0 ? index - 1 : points.Count - 1;
        MeshPoint point1 = points[index1];
        int index2 = index != points.Count - 1 ? index + 1 : 0;
        MeshPoint point2 = points[index2];
        MeshPoint point3 = points[index];
        List<MeshPoint> source = new List<MeshPoint>() { point1, point3, point2 };
        MeshTriangle meshTriangle = new MeshTriangle(source, envMesh);
        List<MeshPoint> list = points.Except<MeshPoint>(source).ToList<MeshPoint>();
        meshTriangle.ReleaseBorders();
        // Repeating the first point closes the ring so the shoelace sum includes the closing edge.
        // Each term (x2 - x1)(y2 + y1) is a trapezoid area, and the absolute value makes the
        // result independent of winding.
        list.Add(list[0]);
        double num = Math.Abs(list.Take<MeshPoint>(list.Count - 1).Select<MeshPoint, double>((p, i) => (list[i + 1].FlatPoint.X - p.FlatPoint.X) * (list[i + 1].FlatPoint.Y + p.FlatPoint.Y)).Sum() / 2.0);
        return Math.Abs((meshTriangle.Area / num - 0.5));
    }

    /// <summary>
    /// Rejects triangles that MyCircle does not accept, then tests every point other than the three
    /// corners with IsPointInside.
    /// </summary>
    private bool DoesNotContainOtherPoints(int index, IList<MeshPoint> points, EnvMesh envMesh)
    {
        int index1 = index != 0 ? index - 1 : points.Count - 1;
        MeshPoint point1 = points[index1];
        int index2 = index != points.Count - 1 ? index + 1 : 0;
        MeshPoint point2 = points[index2];
        MeshPoint point3 = points[index];
        List<MeshPoint> source = new List<MeshPoint>()
        {
            point1,
            point3,
            point2
        };
        if (!new MyCircle(source[0].FlatPoint, source[1].FlatPoint, source[2].FlatPoint).IsValid())
            return false;
        MeshTriangle triangle = new MeshTriangle(source, envMesh);
        bool flag = points.Except<MeshPoint>(source).ToList<MeshPoint>().All<MeshPoint>(x => !triangle.IsPointInside(x));
        triangle.ReleaseBorders();
        return flag;
    }

    private IList<double> CalculateValues(IList<MeshPoint> points)
    {
        List<double> values = new List<double>();
        for (int index = 0; index < points.Count<MeshPoint>(); ++index)
            values.Add(this.RecalculateValueAtIndex(index, points));
        return values;
    }

    /// <summary>
    /// A vertex's value is the angle between the edge arriving at it and the edge leaving it, both
    /// normalised in the flat plane.
    /// </summary>
    private double RecalculateValueAtIndex(int index, IList<MeshPoint> points)
    {
        int index1 = index != 0 ? index - 1 : points.Count - 1;
        MeshPoint point1 = points[index1];
        int index2 = index != points.Count - 1 ? index + 1 : 0;
        MeshPoint point2 = points[index2];
        MeshPoint point3 = points[index];
        EnvPoint envPoint1 = (point2.FlatPoint - point3.FlatPoint).Normalize();
        EnvPoint envPoint2 = (point3.FlatPoint - point1.FlatPoint).Normalize();
        return envPoint1.AngleTo(envPoint2);
    }
}
