using System.Collections.Generic;
using Autodesk.Revit.DB;

/// <summary>
/// The wall layout's half: joining the pieces of a railing's top path, and the points along a curve.
/// </summary>
internal static partial class CurveExtensions
{
    /// <summary>
    /// Puts one line from first's start to second's end in place of the two curves at index and
    /// index + 1.
    /// </summary>
    public static void MergeTwoCurves(List<Curve> curves, int index, Curve first, Curve second)
    {
        curves[index] = Line.CreateBound(first.GetEndPoint(0), second.GetEndPoint(1));
        curves.RemoveAt(index + 1);
    }

    /// <summary>
    /// Joins each run of consecutive lines that go on in the same direction into one line.
    /// </summary>
    public static void MergeCurves(List<Curve> curves)
    {
        int i = 0;
        while (i < curves.Count - 1)
        {
            if (curves[i] is Line a && curves[i + 1] is Line b && a.Direction.IsAlmostEqualTo(b.Direction) && a.GetEndPoint(1).IsAlmostEqualTo(b.GetEndPoint(0)))
                MergeTwoCurves(curves, i, a, b);
            else
                i++;
        }
    }

    /// <summary>
    /// The points along the curve (its tessellation, from its start to its end).
    /// </summary>
    public static List<XYZ> Pts(this Curve curve) => new List<XYZ>(curve.Tessellate());
}
