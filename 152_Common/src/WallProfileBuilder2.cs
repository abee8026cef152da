/*
 * For a wall and its solids, builds two point lists with one entry per usable section loop from
 * WallSectionBuilder. Each loop's points are projected onto the wall's flattened, extended
 * location curve. A downward ray through the solids from a height limit, cast at the loop's end
 * chosen by Orientation, finds the lowest and highest hits. A second ray, one millimetre from the
 * loop origin's projection, gives the slope of each surface. That slope is extended to the
 * opposite end of the loop to give the returned points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;

internal static class WallProfileBuilder2
{
    public static (List<XYZ>, List<XYZ>) GetWallSidePoints((Wall, List<Solid>) s1)
    {
        List<XYZ> pts0 = new List<XYZ>();
        List<XYZ> pts1 = new List<XYZ>();

        // Wall
        var wallCurve = GeometryExtensions.FlattenToGround(ExporterIFCUtils.GetWallTrimmedCurve(s1.Item1));
        // The extended clone is used for every projection below; distances are in Revit internal
        // feet.
        var curve = GeometryExtensions.ExtendCurve(wallCurve.Clone(), 0.25);

        // Castings
        var cms = new WallSectionBuilder().BuildWallSections(s1.Item2, s1.Item1);

        var terranZ = RevitGeometry.GetFacesHeightLimit(s1.Item2, true);

        foreach (var pc in cms)
        {
            // Taking the first tessellated point of each loop curve gives its start point.
            var pts = pc.Loop.Select(c => c.Tessellate().First()).Select(p => p).ToList();
            pts = CurveUtils.ParseDistinctPoints(pts);
            // Sorting by curve parameter makes First and Last the loop's extreme points along the
            // wall.
            var distinctX = pts.Select(p => curve.Project(p).XYZPoint).OrderBy(p => curve.Project(p).Parameter).ToList();
            distinctX = CurveUtils.ParseDistinctPoints(distinctX);

            // A loop projecting to one point, or to an extent under one millimetre (1/304.8 ft),
            // has no length along the wall and is skipped.
            if (distinctX.Count().Equals(1))
            {
                continue;
            }

            List<XYZ> twoPoints = new List<XYZ>() { distinctX.First(), distinctX.Last() };
            var lenTwoPoints = twoPoints.First().DistanceTo(twoPoints.Last());
            if (lenTwoPoints < 1 / 304.8)
            {
                continue;
            }

            // Orientation 0 casts the first ray at the far end (largest parameter), any other
            // value at the near end.
            XYZ ptXYZ = pc.Orientation.Equals(0) ? twoPoints.Last() : twoPoints.First();
            List<(XYZ, Face)> output0s = RevitGeometry.IntersectFaces(s1.Item2, GeometryExtensions.WithZ(ptXYZ, terranZ), XYZ.BasisZ.Negate());
            if (CollectionChecks.Valid(output0s) is false)
            { continue; }
            // Hits are merged by Z rounded to nine decimals and sorted, so First is the lowest and
            // Last the highest hit.
            output0s = output0s.GroupBy(hit => Math.Round(hit.Item1.Z, 9)).Select(grp => grp.First()).OrderBy(hit => hit.Item1.Z).ToList();

            var ptFrontA = output0s.First().Item1;
            var ptBackA = output0s.Last().Item1;

            XYZ ptBase = curve.Project(new XYZ(pc.Origin.X, pc.Origin.Y, 0)).XYZPoint;
            var crossBase = RevitGeometry.GetCurveTangentAtPoint(ptBase, curve, false);
            // The one-millimetre step goes along the tangent for orientation 0 and against it
            // otherwise.
            var ptMove = pc.Orientation.Equals(0) ? ptBase + crossBase * (1 / 304.8) : ptBase + crossBase.Negate() * (1 / 304.8);

            List<(XYZ, Face)> output1s = RevitGeometry.IntersectFaces(s1.Item2, GeometryExtensions.WithZ(ptMove, terranZ), XYZ.BasisZ.Negate());
            if (CollectionChecks.Valid(output1s) == false)
            { continue; }

            output1s = output1s.GroupBy(hit => Math.Round(hit.Item1.Z, 9)).Select(grp => grp.Last()).OrderBy(hit => hit.Item1.Z).ToList();
            var ptFrontB = output1s.First().Item1;
            var ptBackB = output1s.Last().Item1;

            // Each vector runs from a first-ray hit to the matching second-ray hit, giving the
            // slope of the lowest and highest surface.
            var vecTop = ptFrontB.Subtract(ptFrontA).Normalize();
            var vecButton = ptBackB.Subtract(ptBackA).Normalize();

            // This is the end opposite the one used for the first ray.
            var angT = pc.Orientation.Equals(0) ? distinctX.First() : distinctX.Last();
            var angTop = GeometryExtensions.WithZ(angT, ptFrontB.Z);
            var angButton = GeometryExtensions.WithZ(angT, ptBackB.Z);

            // The angle between a vector and its horizontal copy is its inclination; zero keeps
            // the level Z.
            double calcA = Math.Round(vecTop.AngleTo(GeometryExtensions.WithZ(vecTop, 0)), 9);
            double calcB = Math.Round(vecButton.AngleTo(GeometryExtensions.WithZ(vecButton, 0)), 9);
            // The horizontal distance d becomes a slope length d / cos(angle); e.g. angle 0.1 and
            // d = 2 give about 2.010, and the Z reached there replaces the level Z.
            if (calcA > 0)
            {
                var adsTop = angTop.DistanceTo(ptFrontB);
                var lenTop = adsTop / Math.Cos(calcA);
                var getTopZ = (ptFrontB + lenTop * vecTop).Z;
                angTop = GeometryExtensions.WithZ(angTop, getTopZ);
            }
            if (calcB > 0)
            {
                var adsButton = angButton.DistanceTo(ptBackB);
                var lenButton = adsButton / Math.Cos(calcB);
                var getButtonZ = (ptBackB + lenButton * vecButton).Z;
                angButton = GeometryExtensions.WithZ(angButton, getButtonZ);
            }

            // Both lists gain one point per kept loop, so they stay the same length.
            pts0.Add(angTop);
            pts1.Add(angButton);
        }
        return (pts0, pts1);
    }
}
