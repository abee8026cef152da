using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using g3;
using AlignmentCreator.Common.Data.Entities.AlignmentData;
using AlignmentCreator.Geometry;
using AlignmentCreator.Common.Modes.CrossSectionsMode.Data;
using AlignmentCreator.Common.Modes.EditMode.Data.Trajectory;

/// <summary>
/// Holds an alignment and whether it is the main axis, false by default.
/// </summary>
internal sealed class AlignmentSectionBuilder
{
    private EnvAlignment alignment;

    private bool isMainAxis = false;

    public AlignmentSectionBuilder(EnvAlignment envAlignment, bool isMainAxis = false)
    {
        alignment = envAlignment;
        this.isMainAxis = isMainAxis;
    }

    /// <summary>
    /// The profile between two neighbour sections at the normalized parameter: both profiles are
    /// read as polylines across the road (by X) and blended linearly by the parameter's share of
    /// the span, at the fractions of width where either profile breaks. Null when a profile is
    /// missing or the blend gives no line.
    /// </summary>
    public CurveLoop CreateTransitionShape(EnvAlignment envAlignment, AlignmentCreator.Common.Modes.CrossSectionsMode.Data.CrossSection leftCrossSection, AlignmentCreator.Common.Modes.CrossSectionsMode.Data.CrossSection rightCrossSection, double normalizedParameter)
    {
        List<XYZ> left = ProfilePoints(leftCrossSection?.Profile?.ProfileLoop);
        List<XYZ> right = ProfilePoints(rightCrossSection?.Profile?.ProfileLoop);
        if (left.Count < 2 || right.Count < 2)
            return null;

        double span = rightCrossSection.NormalizedParameter - leftCrossSection.NormalizedParameter;
        double t = span > 0 ? (normalizedParameter - leftCrossSection.NormalizedParameter) / span : 0;
        List<double> fractions = Fractions(left).Concat(Fractions(right)).Select(f => System.Math.Round(f, 9)).Distinct().OrderBy(f => f).ToList();
        List<XYZ> points = fractions.Select(f =>
        {
            XYZ l = PointAt(left, f), r = PointAt(right, f);
            return l + (r - l) * t;
        }).ToList();

        List<Curve> curves = new List<Curve>();
        for (int i = 0; i < points.Count - 1; i++)
        {
            if (points[i].DistanceTo(points[i + 1]) >= GeometrySettings.ShortCurveTolerance)
                curves.Add(Line.CreateBound(points[i], points[i + 1]));
        }
        return curves.Any() ? CurveLoop.Create(curves) : null;
    }

    private static List<XYZ> ProfilePoints(CurveLoop profileLoop)
    {
        if (profileLoop == null)
            return new List<XYZ>();
        return profileLoop.SelectMany(c => c.Tessellate()).OrderBy(p => p.X).ToList();
    }

    private static IEnumerable<double> Fractions(List<XYZ> points)
    {
        double width = points.Last().X - points.First().X;
        return points.Select(p => width > 0 ? (p.X - points.First().X) / width : 0);
    }

    /// <summary>
    /// The point of the X-ordered polyline at the fraction of its width.
    /// </summary>
    private static XYZ PointAt(List<XYZ> points, double fraction)
    {
        double x = points.First().X + (points.Last().X - points.First().X) * fraction;
        for (int i = 0; i < points.Count - 1; i++)
        {
            if (x <= points[i + 1].X || i == points.Count - 2)
            {
                double dx = points[i + 1].X - points[i].X;
                double k = dx > 0 ? (x - points[i].X) / dx : 0;
                return points[i] + (points[i + 1] - points[i]) * k;
            }
        }
        return points.Last();
    }
}
