/*
 * Converts the given Revit XYZ points through ToPoint into an IPoint array, keeping their order,
 * and hands that array to Initialize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlignmentCreator.Geometry.Triangulation.Delaunay.Interfaces;
using Autodesk.Revit.DB;

internal sealed partial class DelaunayTriangulator
{
    private int[] _triangles;
    private int[] _halfedges;
    private IPoint[] _points;
    private int[] _hull;
    private int _hashSize;
    private int[] _hullPrev;
    private int[] _hullNext;
    private int[] _hullTri;
    private int[] _hullHash;
    private double _centerX;
    private double _centerY;
    private int _trianglesLength;
    private double[] _coords;
    private int _hullStart;
    private int _hullSize;
    /// <summary>
    /// Equals 2^-52, the gap between 1 and the next larger double.
    /// </summary>
    private readonly double _epsilon = Math.Pow(2d, -52d);
    private readonly int[] _edgeStack = new int[512];

    public DelaunayTriangulator(IList<XYZ> points)
    {
        IPoint[] converted = points.Select(ToPoint).Cast<IPoint>().ToArray();
        Initialize(converted);
    }
}
