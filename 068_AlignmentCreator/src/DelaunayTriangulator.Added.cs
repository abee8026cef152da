using System;
using AlignmentCreator.Geometry.Triangulation.Delaunay.Interfaces;
using AlignmentCreator.Geometry.Triangulation.Delaunay.Models;
using Autodesk.Revit.DB;

// The other half of DelaunayTriangulator: the sweep-hull triangulation its fields hold (triangles as point
// indices, three per triangle, with the twin of each halfedge, -1 on the hull). Points are triangulated in
// plan (X, Y); Z rides along with each point.
internal sealed partial class DelaunayTriangulator
{
    public DelaunayTriangulator(IPoint[] points)
    {
        Initialize(points);
    }

    public IPoint[] GetPoints() => _points;

    public int[] GetTriangles() => _triangles;

    /// <summary>The twin of each halfedge (-1 on the hull).</summary>
    public int[] GetHalfedges() => _halfedges;

    /// <summary>The halfedge after e in its triangle (the three of a triangle are 3t, 3t + 1, 3t + 2).</summary>
    public static int NextHalfedge(int e) => e % 3 == 2 ? e - 2 : e + 1;

    public static int TriangleOfEdge(int e) => e / 3;

    public static int[] EdgesOfTriangle(int t) => new[] { 3 * t, 3 * t + 1, 3 * t + 2 };

    public IPoint[] GetTrianglePoints(int t)
    {
        var points = new IPoint[3];
        for (var i = 0; i < 3; i++) points[i] = _points[_triangles[3 * t + i]];
        return points;
    }

    /// <summary>A triangle's Voronoi vertex: its circumcentre (Z from the triangle's mean).</summary>
    public IPoint GetVoronoiEdgeVertex(int t)
    {
        var p = GetTrianglePoints(t);
        Circumcenter(p[0].X, p[0].Y, p[1].X, p[1].Y, p[2].X, p[2].Y, out var x, out var y);
        return new PointD(x, y, (p[0].Z + p[1].Z + p[2].Z) / 3);
    }

    public IPoint GetVoronoiCellVertex(int t) => GetVoronoiEdgeVertex(t);

    private static IPoint ToPoint(XYZ point) => new PointD(point.X, point.Y, point.Z);

    private void Initialize(IPoint[] points)
    {
        if (points.Length < 3)
            throw new ArgumentOutOfRangeException(nameof(points), "Need at least 3 points");

        _points = points;
        _coords = new double[_points.Length * 2];
        for (var i = 0; i < _points.Length; i++)
        {
            _coords[2 * i] = _points[i].X;
            _coords[2 * i + 1] = _points[i].Y;
        }

        var n = _points.Length;
        var maxTriangles = 2 * n - 5;
        _triangles = new int[maxTriangles * 3];
        _halfedges = new int[maxTriangles * 3];
        _hashSize = (int)Math.Ceiling(Math.Sqrt(n));
        _hullPrev = new int[n];
        _hullNext = new int[n];
        _hullTri = new int[n];
        _hullHash = new int[_hashSize];

        var ids = new int[n];
        var minX = double.PositiveInfinity;
        var minY = double.PositiveInfinity;
        var maxX = double.NegativeInfinity;
        var maxY = double.NegativeInfinity;
        for (var i = 0; i < n; i++)
        {
            var x = _coords[2 * i];
            var y = _coords[2 * i + 1];
            minX = Math.Min(minX, x);
            minY = Math.Min(minY, y);
            maxX = Math.Max(maxX, x);
            maxY = Math.Max(maxY, y);
            ids[i] = i;
        }

        var cx = (minX + maxX) / 2;
        var cy = (minY + maxY) / 2;
        var minDist = double.PositiveInfinity;
        int i0 = 0, i1 = 0, i2 = 0;

        // The seed triangle: the point nearest the centre, its nearest neighbour, and the third point
        // that makes the smallest circumcircle with them.
        for (var i = 0; i < n; i++)
        {
            var d = Dist(cx, cy, _coords[2 * i], _coords[2 * i + 1]);
            if (d < minDist)
            {
                i0 = i;
                minDist = d;
            }
        }
        var i0x = _coords[2 * i0];
        var i0y = _coords[2 * i0 + 1];

        minDist = double.PositiveInfinity;
        for (var i = 0; i < n; i++)
        {
            if (i == i0) continue;
            var d = Dist(i0x, i0y, _coords[2 * i], _coords[2 * i + 1]);
            if (d < minDist && d > 0)
            {
                i1 = i;
                minDist = d;
            }
        }
        var i1x = _coords[2 * i1];
        var i1y = _coords[2 * i1 + 1];

        var minRadius = double.PositiveInfinity;
        for (var i = 0; i < n; i++)
        {
            if (i == i0 || i == i1) continue;
            var r = Circumradius(i0x, i0y, i1x, i1y, _coords[2 * i], _coords[2 * i + 1]);
            if (r < minRadius)
            {
                i2 = i;
                minRadius = r;
            }
        }
        var i2x = _coords[2 * i2];
        var i2y = _coords[2 * i2 + 1];

        if (double.IsPositiveInfinity(minRadius))
            throw new Exception("No Delaunay triangulation exists for this input.");

        if (Orient(i0x, i0y, i1x, i1y, i2x, i2y))
        {
            var i = i1;
            var x = i1x;
            var y = i1y;
            i1 = i2;
            i1x = i2x;
            i1y = i2y;
            i2 = i;
            i2x = x;
            i2y = y;
        }

        Circumcenter(i0x, i0y, i1x, i1y, i2x, i2y, out _centerX, out _centerY);

        var dists = new double[n];
        for (var i = 0; i < n; i++)
            dists[i] = Dist(_coords[2 * i], _coords[2 * i + 1], _centerX, _centerY);

        // Points are added in order of their distance from the seed circle's centre.
        Quicksort(ids, dists, 0, n - 1);

        _hullStart = i0;
        _hullSize = 3;

        _hullNext[i0] = _hullPrev[i2] = i1;
        _hullNext[i1] = _hullPrev[i0] = i2;
        _hullNext[i2] = _hullPrev[i1] = i0;

        _hullTri[i0] = 0;
        _hullTri[i1] = 1;
        _hullTri[i2] = 2;

        for (var i = 0; i < _hashSize; i++)
            _hullHash[i] = -1;
        _hullHash[HashKey(i0x, i0y)] = i0;
        _hullHash[HashKey(i1x, i1y)] = i1;
        _hullHash[HashKey(i2x, i2y)] = i2;

        _trianglesLength = 0;
        AddTriangle(i0, i1, i2, -1, -1, -1);

        double xp = 0;
        double yp = 0;

        for (var k = 0; k < ids.Length; k++)
        {
            var i = ids[k];
            var x = _coords[2 * i];
            var y = _coords[2 * i + 1];

            // A point that repeats the one before it is skipped.
            if (k > 0 && Math.Abs(x - xp) <= _epsilon && Math.Abs(y - yp) <= _epsilon) continue;
            xp = x;
            yp = y;

            if (i == i0 || i == i1 || i == i2) continue;

            // The hull edge seen from the point is found through the angular hash.
            var start = 0;
            var key = HashKey(x, y);
            for (var j = 0; j < _hashSize; j++)
            {
                start = _hullHash[(key + j) % _hashSize];
                if (start != -1 && start != _hullNext[start]) break;
            }

            start = _hullPrev[start];
            var e = start;
            var q = _hullNext[e];

            while (!Orient(x, y, _coords[2 * e], _coords[2 * e + 1], _coords[2 * q], _coords[2 * q + 1]))
            {
                e = q;
                if (e == start)
                {
                    e = int.MaxValue;
                    break;
                }

                q = _hullNext[e];
            }

            // A point that sees no hull edge lies on the hull (a near duplicate): it is skipped.
            if (e == int.MaxValue) continue;

            var t = AddTriangle(e, i, _hullNext[e], -1, -1, _hullTri[e]);

            _hullTri[i] = Legalize(t + 2);
            _hullTri[e] = t;
            _hullSize++;

            // Triangles are added forward along the hull while the point sees its edges ...
            var next = _hullNext[e];
            q = _hullNext[next];

            while (Orient(x, y, _coords[2 * next], _coords[2 * next + 1], _coords[2 * q], _coords[2 * q + 1]))
            {
                t = AddTriangle(next, i, q, _hullTri[i], -1, _hullTri[next]);
                _hullTri[i] = Legalize(t + 2);
                _hullNext[next] = next;
                _hullSize--;
                next = q;

                q = _hullNext[next];
            }

            // ... and backward.
            if (e == start)
            {
                q = _hullPrev[e];

                while (Orient(x, y, _coords[2 * q], _coords[2 * q + 1], _coords[2 * e], _coords[2 * e + 1]))
                {
                    t = AddTriangle(q, i, e, -1, _hullTri[e], _hullTri[q]);
                    Legalize(t + 2);
                    _hullTri[q] = t;
                    _hullNext[e] = e;
                    _hullSize--;
                    e = q;

                    q = _hullPrev[e];
                }
            }

            _hullStart = _hullPrev[i] = e;
            _hullNext[e] = _hullPrev[next] = i;
            _hullNext[i] = next;

            _hullHash[HashKey(x, y)] = i;
            _hullHash[HashKey(_coords[2 * e], _coords[2 * e + 1])] = e;
        }

        _hull = new int[_hullSize];
        var s = _hullStart;
        for (var i = 0; i < _hullSize; i++)
        {
            _hull[i] = s;
            s = _hullNext[s];
        }

        _hullPrev = _hullNext = _hullTri = null;

        var triangles = new int[_trianglesLength];
        var halfedges = new int[_trianglesLength];
        Array.Copy(_triangles, triangles, _trianglesLength);
        Array.Copy(_halfedges, halfedges, _trianglesLength);
        _triangles = triangles;
        _halfedges = halfedges;
    }

    /// <summary>
    /// Flips the edge a and the edges behind it until each pair of triangles meets the empty-circle rule;
    /// returns the halfedge of the last triangle that stays.
    /// </summary>
    private int Legalize(int a)
    {
        var i = 0;
        int ar;

        while (true)
        {
            var b = _halfedges[a];
            var a0 = a - a % 3;
            ar = a0 + (a + 2) % 3;

            if (b == -1)
            {
                if (i == 0) break;
                a = _edgeStack[--i];
                continue;
            }

            var b0 = b - b % 3;
            var al = a0 + (a + 1) % 3;
            var bl = b0 + (b + 2) % 3;

            var p0 = _triangles[ar];
            var pr = _triangles[a];
            var pl = _triangles[al];
            var p1 = _triangles[bl];

            var illegal = InCircle(
                _coords[2 * p0], _coords[2 * p0 + 1],
                _coords[2 * pr], _coords[2 * pr + 1],
                _coords[2 * pl], _coords[2 * pl + 1],
                _coords[2 * p1], _coords[2 * p1 + 1]);

            if (illegal)
            {
                _triangles[a] = p1;
                _triangles[b] = p0;

                var hbl = _halfedges[bl];

                // A flipped hull edge moves the hull's reference to its new triangle.
                if (hbl == -1)
                {
                    var e = _hullStart;
                    do
                    {
                        if (_hullTri[e] == bl)
                        {
                            _hullTri[e] = a;
                            break;
                        }

                        e = _hullPrev[e];
                    } while (e != _hullStart);
                }

                Link(a, hbl);
                Link(b, _halfedges[ar]);
                Link(ar, bl);

                var br = b0 + (b + 1) % 3;

                if (i < _edgeStack.Length)
                    _edgeStack[i++] = br;
            }
            else
            {
                if (i == 0) break;
                a = _edgeStack[--i];
            }
        }

        return ar;
    }

    private static bool InCircle(double ax, double ay, double bx, double by, double cx, double cy, double px, double py)
    {
        var dx = ax - px;
        var dy = ay - py;
        var ex = bx - px;
        var ey = by - py;
        var fx = cx - px;
        var fy = cy - py;

        var ap = dx * dx + dy * dy;
        var bp = ex * ex + ey * ey;
        var cp = fx * fx + fy * fy;

        return dx * (ey * cp - bp * fy) - dy * (ex * cp - bp * fx) + ap * (ex * fy - ey * fx) < 0;
    }

    private int AddTriangle(int i0, int i1, int i2, int a, int b, int c)
    {
        var t = _trianglesLength;

        _triangles[t] = i0;
        _triangles[t + 1] = i1;
        _triangles[t + 2] = i2;

        Link(t, a);
        Link(t + 1, b);
        Link(t + 2, c);

        _trianglesLength += 3;
        return t;
    }

    private void Link(int a, int b)
    {
        _halfedges[a] = b;
        if (b != -1) _halfedges[b] = a;
    }

    private int HashKey(double x, double y) => (int)(Math.Floor(PseudoAngle(x - _centerX, y - _centerY) * _hashSize) % _hashSize);

    /// <summary>An angle's stand-in that grows monotonically with it, from 0 to 1 around the circle.</summary>
    private static double PseudoAngle(double dx, double dy)
    {
        var p = dx / (Math.Abs(dx) + Math.Abs(dy));
        return (dy > 0 ? 3 - p : 1 + p) / 4;
    }

    private static void Quicksort(int[] ids, double[] dists, int left, int right)
    {
        if (right - left <= 20)
        {
            for (var i = left + 1; i <= right; i++)
            {
                var temp = ids[i];
                var tempDist = dists[temp];
                var j = i - 1;
                while (j >= left && dists[ids[j]] > tempDist) ids[j + 1] = ids[j--];
                ids[j + 1] = temp;
            }
        }
        else
        {
            var median = (left + right) >> 1;
            var i = left + 1;
            var j = right;
            Swap(ids, median, i);
            if (dists[ids[left]] > dists[ids[right]]) Swap(ids, left, right);
            if (dists[ids[i]] > dists[ids[right]]) Swap(ids, i, right);
            if (dists[ids[left]] > dists[ids[i]]) Swap(ids, left, i);

            var temp = ids[i];
            var tempDist = dists[temp];
            while (true)
            {
                do i++; while (dists[ids[i]] < tempDist);
                do j--; while (dists[ids[j]] > tempDist);
                if (j < i) break;
                Swap(ids, i, j);
            }

            ids[left + 1] = ids[j];
            ids[j] = temp;

            if (right - i + 1 >= j - left)
            {
                Quicksort(ids, dists, i, right);
                Quicksort(ids, dists, left, j - 1);
            }
            else
            {
                Quicksort(ids, dists, left, j - 1);
                Quicksort(ids, dists, i, right);
            }
        }
    }

    private static void Swap(int[] arr, int i, int j)
    {
        var tmp = arr[i];
        arr[i] = arr[j];
        arr[j] = tmp;
    }

    /// <summary>True when r lies to the right of the line from p to q.</summary>
    private static bool Orient(double px, double py, double qx, double qy, double rx, double ry) => (qy - py) * (rx - qx) - (qx - px) * (ry - qy) < 0;

    private static double Circumradius(double ax, double ay, double bx, double by, double cx, double cy)
    {
        var dx = bx - ax;
        var dy = by - ay;
        var ex = cx - ax;
        var ey = cy - ay;
        var bl = dx * dx + dy * dy;
        var cl = ex * ex + ey * ey;
        var d = 0.5 / (dx * ey - dy * ex);
        var x = (ey * bl - dy * cl) * d;
        var y = (dx * cl - ex * bl) * d;
        return x * x + y * y;
    }

    private static void Circumcenter(double ax, double ay, double bx, double by, double cx, double cy, out double x, out double y)
    {
        var dx = bx - ax;
        var dy = by - ay;
        var ex = cx - ax;
        var ey = cy - ay;
        var bl = dx * dx + dy * dy;
        var cl = ex * ex + ey * ey;
        var d = 0.5 / (dx * ey - dy * ex);
        x = ax + (ey * bl - dy * cl) * d;
        y = ay + (dx * cl - ex * bl) * d;
    }

    private static double Dist(double ax, double ay, double bx, double by)
    {
        var dx = ax - bx;
        var dy = ay - by;
        return dx * dx + dy * dy;
    }
}
