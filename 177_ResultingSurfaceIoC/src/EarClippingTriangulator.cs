/*
 * Splits a closed polygon into triangles by repeatedly cutting off one corner together with its
 * two neighbours. The polygon is given as an ordered ring of points, or as the start points of a
 * ring of lines. A list of per-corner turn values from ComputeAngles is kept index-aligned with
 * the point list, and RemoveVertex deletes from both and refreshes only the two neighbouring
 * values. TriangulateLines and the split helpers GetSplitPoint and GetSplitLine pick the corner
 * through SelectVertex, while Triangulate walks the ring and cuts the first non-negative corner.
 * Both triangulation methods shrink the point list they work on, and whatever remains becomes the
 * final triangle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Services.Common;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class EarClippingTriangulator
{
    /// <summary>
    /// Revit document used only to place the debug text notes in ShowPointIndices.
    /// </summary>
    private readonly Document _doc;

    public EarClippingTriangulator(Document doc)
    {
        _doc = doc;
    }

    /// <summary>
    /// Takes each line's start point as a ring vertex, so the lines are expected in ring order; the
    /// new list is then consumed by the point overload.
    /// </summary>
    public IList<ITriangle> TriangulateLines(IList<IRevitLine> lines)
    {
        List<EnvPoint> points = lines.Select(q => q.StartPoint).ToList();
        return TriangulateLines(points);
    }
    /// <summary>
    /// The list passed in is shrunk in place, and the angles list is kept index-aligned with it
    /// throughout.
    /// </summary>
    public IList<ITriangle> TriangulateLines(IList<EnvPoint> points)
    {
        // Case for simple processing:
        if (points.Count == 3)
        {
            return new List<ITriangle>
            {
                new SurfaceTriangle(points)
            };
        }

        var res = new List<ITriangle>();
        int xLen = points.Count;
        IList<double> angles = ComputeAngles(points);
        // Each pass clips one corner, so xLen - 3 passes leave exactly three points; for 5 points,
        // two corners are clipped and the remaining three form the third triangle.
        for (int i = 0; i < xLen - 3; ++i)
        {
            // Corners with a non-negative turn are candidates. Those within 0.1 rad of a reversal
            // are preferred first; the second call applies no such preference.
            int? index = SelectVertex(angles, points, 0.1, true) ?? SelectVertex(angles, points, 0, true);
            if (index == null)
            {
                // The first SelectVertex call already falls back to all candidates, so null here
                // means no corner has a turn in [0, pi]; triangles made so far are discarded.
                return new List<ITriangle>();
            }

            var newTriangle = CreateTriangle(index.Value, points);
            res.Add(newTriangle);
            // Must come after CreateTriangle, which reads the neighbours of index before the
            // removal shifts them.
            RemoveVertex(index.Value, points, angles);
        }

        var lastTriangle = new SurfaceTriangle(points);
        res.Add(lastTriangle);
        return res;
    }

    /// <summary>
    /// Debug helper that labels each point with its index as a text note in the active view; Revit
    /// requires an open transaction around TextNote.Create.
    /// </summary>
    private void ShowPointIndices(List<EnvPoint> points)
    {
        for (int i = 0; i < points.Count; ++i)
        {
            TextNote.Create(_doc, 
                _doc.ActiveView.Id,
                points[i].ToXYZ(), 
                1,
                i.ToString(),
                _doc.GetDefaultElementTypeId(ElementTypeGroup.TextNoteType));
        }
    }
    private void RemoveVertex(int index, IList<EnvPoint> points, IList<double> angles)
    {
        // Neighbours are found on the ring before removal, and any index after the removed one
        // shifts down by one. For example, with 5 points and index 0, left 4 becomes 3 and right 1
        // becomes 0.
        int left = index == 0 ? points.Count - 1 : index - 1;
        int right = index == points.Count - 1 ? 0 : index + 1;
        if (left > index)
        {
            --left;
        }

        if (right > index)
        {
            --right;
        }
        
        points.RemoveAt(index);
        angles.RemoveAt(index);

        List<int> recalcIndexes = new List<int>();
        recalcIndexes.Add(left);
        recalcIndexes.Add(right);

        // Only these two values change, since each turn depends solely on a vertex and its
        // immediate neighbours.
        foreach (int i in recalcIndexes)
        {
            angles[i] = ComputeAngle(i, points);
        }
    }

    /// <summary>
    /// Vertices are ordered previous, current, next, which keeps the ring's winding.
    /// </summary>
    private ITriangle CreateTriangle(int index, IList<EnvPoint> points)
    {
        int left = index == 0 ? points.Count - 1 : index - 1;
        var leftPoint = points[left];
        int right = index == points.Count - 1 ? 0 : index + 1;
        var rightPoint = points[right];
        var curPoint = points[index];
        return new SurfaceTriangle(new List<EnvPoint>
        {
            leftPoint,
            curPoint,
            rightPoint
        });
    }
    /// <summary>
    /// Returns the corner with the largest non-negative turn whose triangle contains no other
    /// vertex. When none passes, FirstOrDefault yields the default tuple, whose index is null.
    /// </summary>
    private int? FindEar(IList<double> angles, List<EnvPoint> points)
    {
        return angles
            .Select((r, i) => (angle: r, index: (int?)i))
            .Where(r => r.angle >= 0)
            .OrderByDescending(r => r.angle)
            .Where(r => IsEar(r.index.Value, points))
            .FirstOrDefault()
            .index;
    }
    /// <summary>
    /// Picks among corners whose signed turn lies in [0, pi]. If isAngle is set, it prefers
    /// those whose absolute turn is within angle of pi. The winner is the candidate with the
    /// largest recomputed turn. Returns null when nothing qualifies.
    /// </summary>
    private int? SelectVertex(IList<double> angles, IList<EnvPoint> points, double angle, bool isAngle)
    {
        // The cached angles are used only for filtering; the final choice below recomputes each
        // turn from the current points.
        var candidates = angles
            .Select((r, i) => (angle: r, index: (int?)i))
            .Where(r => r.angle >= 0)
            .Where(r => r.angle <= Math.PI)
            .ToList();
        // With angle 0 the strict < test admits nothing, so that call always falls back to all
        // candidates; with isAngle false the preference is skipped entirely.
        var exactCandidates = isAngle
            ? candidates
                .Where(r => Math.Abs(Math.Abs(r.angle) - Math.PI) < angle)
                .ToList()
            : new List<(double angle, int? index)>();

        var fin = (CollectionChecks.HasAny(exactCandidates) ? exactCandidates : candidates)
            .Select(r => (r, this.ComputeAngle(r.index.Value, points)))
            .ToList();
        if (CollectionChecks.HasAny(fin) == false)
        {
            return null;
        }
        
        // On equal turns the comparison keeps y, so the later index wins a tie.
        int? bestIndex = fin
            .Aggregate((x, y) => x.Item2 > y.Item2 ? x : y)
            .Item1.index;
        return bestIndex;
    }

    /// <summary>
    /// Rejects clipping corner i when, after its removal, either neighbour would have an absolute
    /// turn within 0.1 of pi. IndexOf finds the neighbours in the shortened list by equality,
    /// taking the first equal point.
    /// </summary>
    private bool IsClippingValid(int i, IList<EnvPoint> points)
    {
        int leftI = i == 0 ? points.Count - 1 : i - 1;
        var left = points[leftI];
        int rightI = i == points.Count - 1 ? 0 : i + 1;
        var right = points[rightI];

        List<EnvPoint> rest = points
            .Where((r, j) => j != i)
            .ToList();

        int leftIndex = rest.IndexOf(left);
        if (Math.Abs(Math.Abs(ComputeAngle(leftIndex, rest)) - Math.PI) < 0.1)
        {
            return false;
        }

        int rightIndex = rest.IndexOf(right);
        return !(Math.Abs(Math.Abs(ComputeAngle(rightIndex, rest)) - Math.PI) < 0.1);
    }
    /// <summary>
    /// Compares the clipped triangle's area with the area of the polygon left after removing the
    /// corner and returns |triangle/remainder - 1|; areas 2 and 8 give 0.75. A remainder with zero
    /// area makes the division yield infinity or NaN.
    /// </summary>
    private double ComputeAreaDeviation(int i, IList<EnvPoint> points)
    {
        int leftI = i == 0 ? points.Count - 1 : i - 1;
        var left = points[leftI];
        int rightI = i == points.Count - 1 ? 0 : i + 1;
        var right = points[rightI];
        var cur = points[i];

        List<EnvPoint> trigP = new List<EnvPoint>
        {
            left,
            cur,
            right
        };
        double triangleArea = TriangleArea(trigP);

        List<EnvPoint> polygon = points
            .Where((r, j) => j != i)
            .ToList();
        // Repeating the first point closes the ring, so the shoelace sum pairs each vertex with
        // the next one, using only X and Y.
        polygon.Add(polygon[0]);
        double polygonArea = Math.Abs(polygon
            .Take(polygon.Count - 1)
            .Select((r, j) => r.X * polygon[j + 1].Y - polygon[j + 1].X * r.Y)
            .Sum() / 2);
        return Math.Abs(triangleArea / polygonArea - 1);
    }
    /// <summary>
    /// Heron's formula from the three side lengths: sides 3, 4 and 5 give s = 6 and sqrt(6*3*2*1) =
    /// 6.
    /// </summary>
    private double TriangleArea(IList<EnvPoint> points)
    {
        double a = points[0].DistanceTo(points[1]);
        double b = points[1].DistanceTo(points[2]);
        double c = points[2].DistanceTo(points[0]);
        double s = (a + b + c) / 2;
        return Math.Sqrt(s * (s - a) * (s - b) * (s - c));
    }

    /// <summary>
    /// A corner is an ear when no other vertex lies inside the triangle it forms with its
    /// neighbours; points equal to any of the three corners are excluded, so the triangle's own
    /// vertices don't count.
    /// </summary>
    private bool IsEar(int i, IList<EnvPoint> points)
    {
        int leftI = i == 0 ? points.Count - 1 : i - 1;
        int rightI = i == points.Count - 1 ? 0 : i + 1;
        var left = points[leftI];
        var right = points[rightI];
        var cur = points[i];

        var validator = new GeometryHelpers();
        List<EnvPoint> trigP = new List<EnvPoint>
        {
            left,
            cur,
            right
        };

        return points
            .Where(r => !trigP.Contains(r))
            .All(r => !validator.IsPointInEnvPolygon(trigP, r));
    }
    /// <summary>
    /// Yields one value per vertex in ring order, so indices match the point list and both lists
    /// can be edited together.
    /// </summary>
    private IList<double> ComputeAngles(IList<EnvPoint> points)
    {
        List<double> res = new List<double>();
        for (int i = 0; i < points.Count(); ++i)
        {
            res.Add(ComputeAngle(i, points));
        }

        return res;
    }
    /// <summary>
    /// Turn at vertex i as AngleToOnHorizontalPlane measures it from the outgoing direction (cur to
    /// right) to the incoming one (left to cur); the neighbours wrap around at both ends of the
    /// ring.
    /// </summary>
    private double ComputeAngle(int i, IList<EnvPoint> points)
    {
        int leftI = i == 0 ? points.Count - 1 : i - 1;
        var left = points[leftI];
        int rightI = i == points.Count - 1 ? 0 : i + 1;
        var right = points[rightI];
        var cur = points[i];
        var v1 = (right - cur).Normalize();
        var v2 = (cur - left).Normalize();
        return v1.AngleToOnHorizontalPlane(v2);
    }

    /// <summary>
    /// Returns the midpoint of the selected corner's two neighbours, the middle of the diagonal
    /// that would clip it. Fewer than three points, or no corner with a turn in [0, pi], give null,
    /// and a triangle gives its centroid; nothing is removed from the points here.
    /// </summary>
    public EnvPoint GetSplitPoint(IList<IRevitLine> lines)
    {
        List<EnvPoint> points = lines
            .Select(r => r.StartPoint)
            .ToList();
        if (points.Count < 3)
        {
            return null;
        }
        if (points.Count == 3)
        {
            return GetCentroid(points);
        }
        IList<double> angles = ComputeAngles(points);
        int? index = SelectVertex(angles, points, 0.1, false) ?? SelectVertex(angles, points, 0, false);
        if (index == null)
        {
            return null;
        }

        // start is the next vertex and end the previous one; for 6 points and index 5, start is 0
        // and end is 4.
        int start = index == points.Count - 1 ? 0 : index.Value + 1;
        int end = index == 0 ? points.Count - 1 : index.Value - 1;
        var center = (points[start] + points[end]) * 0.5;
        return center;
    }
    /// <summary>
    /// Sums the vertices and divides by their count; the only caller passes three points.
    /// </summary>
    private EnvPoint GetCentroid(List<EnvPoint> points)
    {
        return points.Aggregate((x, y) => x + y) / points.Count;
    }

    /// <summary>
    /// Builds the diagonal from the previous to the next neighbour of the selected corner, using
    /// the lines' end points as ring vertices. Null is returned for fewer than three points, for no
    /// qualifying corner, or for a diagonal shorter than GlobalTolerance.MinLineLength.
    /// </summary>
    public EnvLine GetSplitLine(IList<IRevitLine> lines)
    {
        List<EnvPoint> points = lines
            .Select(r => r.EndPoint)
            .ToList();
        if (points.Count < 3)
        {
            return null;
        }
        
        if (points.Count == 3)
        {
            return GetTriangleSplitLine(points);
        }
        IList<double> angles = ComputeAngles(points);
        int? index = SelectVertex(angles, points, 0.1, false) ?? SelectVertex(angles, points, 0, false);
        if (index == null)
        {
            return null;
        }

        int start = index == points.Count - 1 ? 0 : index.Value + 1;
        int end = index == 0 ? points.Count - 1 : index.Value - 1;
        var p1 = points[end];
        var p2 = points[start];
        var len = p1.DistanceTo(p2);
        if (len < GlobalTolerance.MinLineLength)
        {
            return null;
        }
        return new EnvLine(p1, p2);
    }
    /// <summary>
    /// For a triangle, returns the median from the first vertex to the midpoint of the opposite
    /// side, or null if it is shorter than the minimum line length.
    /// </summary>
    private EnvLine GetTriangleSplitLine(List<EnvPoint> points)
    {
        if (points.Count != 3)
        {
            return null;
        }
        var p1 = points[0];
        var p2 = (points[1] + points[2]) * 0.5;
        var len = p1.DistanceTo(p2);
        if (len < GlobalTolerance.MinLineLength)
        {
            return null;
        }
        return new EnvLine(p1, p2);
    }

    /// <summary>
    /// Walks the ring with a moving cursor, skipping corners with a negative turn and clipping the
    /// first non-negative one, without the ear or selection checks. The list passed in is shrunk in
    /// place.
    /// </summary>
    public IList<ITriangle> Triangulate(IList<EnvPoint> points)
    {
        // Case for simple processing:
        if (points.Count == 3)
        {
            return new List<ITriangle>
            {
                new SurfaceTriangle(points)
            };
        }

        List<ITriangle> res = new List<ITriangle>();
        int xLen = points.Count;
        IList<double> angles = ComputeAngles(points);
        int point = 0;
        for (int i = 0; i < xLen - 3; ++i)
        {
            // The inner loop limits the search to one lap; if every corner is negative, that outer
            // step removes nothing, and more than three points reach the final triangle.
            for (int j = 0; j < points.Count; ++j)
            {
                if (angles[point] < 0)
                {
                    point = NextIndex(point, points.Count);
                }
                else
                {
                    var newTriangle = CreateTriangle(point, points);
                    res.Add(newTriangle);
                    RemoveVertex(point, points, angles);
                    // After removal the cursor's index holds the former next vertex, so the next
                    // search starts there; if the removed vertex was the last one, the cursor
                    // wraps to 0.
                    if (point <= points.Count - 1)
                    {
                        break;
                    }
                    point = 0;
                    break;
                }
            }
        }

        var lastTriangle = new SurfaceTriangle(points);
        res.Add(lastTriangle);
        return res;
    }

    /// <summary>
    /// Advances an index around the ring, wrapping count - 1 back to 0.
    /// </summary>
    private int NextIndex(int point, int count)
    {
        if (point < count - 1)
        {
            return point + 1;
        }

        return 0;
    }
}
