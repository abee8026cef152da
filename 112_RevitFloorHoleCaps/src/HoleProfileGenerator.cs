/*
 * Turns a surrounding profile and its inner profiles into hole profiles by offsetting them
 * together in 2D with Clipper and converting the result back to Revit curve loops. Offset first
 * stores the document in _document, which the validator, simplifier and profile builder calls all
 * read later. Each profile becomes a clockwise polygon made of its curves' start points. The paths
 * are offset by unionSize, rebuilt as line loops after near-duplicate points are merged, then
 * tessellated and simplified. The loops are checked against the original profiles. If the check
 * fails the result is an empty list, otherwise the loops go to the profile builder.
 */
using Autodesk.Revit.DB;
using Clipper2Lib;
using RevitFloorHoleCaps.Entities.CurveSimplifierNS;
using RevitFloorHoleCaps.Entities.Holes.Profiles;
using RevitFloorHoleCaps.Entities.XYZComparerNS;
using RevitFloorHoleCaps.IoC;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RevitFloorHoleCaps; // the floor hole caps' own classes: other parts hold global classes of the same names

internal class HoleProfileGenerator : HoleOffsetter
{
    private Document _document;

    public IList<IHoleProfile> Offset(Document doc, CurveArray surroundingProfile, IList<CurveArray> innerProfiles, double unionSize)
    {
        // Must come first, because the later steps read _document.
        Initialise(doc);

        PathD pathD = ToPathD(surroundingProfile);
        IList<PathD> paths = Initialise(innerProfiles);
        // The surrounding profile goes last, after all inner profiles.
        paths.Add(pathD);

        // Offsets all paths together by unionSize with miter joins, a miter limit of 2 and 8
        // decimal places of precision, treating each path as a closed polygon.
        List<CurveLoop> unverifiedUnion = Clipper.InflatePaths(new PathsD(paths), unionSize, Clipper2Lib.JoinType.Miter, EndType.Polygon, 2d, 8)
            .Cast<PathD>()
            .Select(InitialiseCurveLoop)
            .Where(c => c != null)
            .ToList();

        IList<CurveLoop> curveLoops = Initialise(unverifiedUnion);

        // Validation uses the original curves (inner profiles plus surrounding) against the
        // simplified loops. A failed check yields no profiles at all, not a partial result.
        if (!IsValidUnion(innerProfiles.Append(surroundingProfile).ToList(), curveLoops, unionSize)) return new List<IHoleProfile>();
        return Initialise(curveLoops);
    }

    private bool IsValidUnion(List<CurveArray> profiles, IList<CurveLoop> unverifiedUnion, double unionSize)
    {
        List<CurveLoop> allProfiles = profiles.Select(GeometryHelpers.ToCurveLoop).ToList();
        return IoCContainer.ResolveMain<ProfileValidator>().IsVoidCutValid(_document, allProfiles, unverifiedUnion, unionSize);
    }

    private void Initialise(Document doc)
    {
        _document = doc;
    }

    private IList<IHoleProfile> Initialise(IList<CurveLoop> curveLoops)
    {
        return IoCContainer.ResolveMain<ProfileBuilderBase>().CreateProfiles(_document, curveLoops);
    }

    private IList<PathD> Initialise(IList<CurveArray> profiles)
    {
        return profiles
            .Select(ToPathD)
            .ToList();
    }

    private PathD ToPathD(CurveArray profile)
    {
        // Only each curve's start point is kept, so an arc becomes a straight chord. A four-line
        // rectangle gives four points.
        IList<Curve> flattenedProfile = GeometryHelpers.ToClockwise(profile.Cast<Curve>().ToList());
        PathD pathD = new PathD(0);

        List<PointD> points = flattenedProfile
            .Select(curve => curve.GetEndPoint(0))
            .ToList()
            .Select(ToClipperPoint)
            .ToList();

        foreach (PointD point in points) { pathD.Add(point); }

        return pathD;
    }

    private static PointD ToClipperPoint(XYZ p)
    {
        return new PointD(p.X, p.Y);
    }

    private IList<CurveLoop> Initialise(List<CurveLoop> curveLoops)
    {
        ICurveSimplifier curveSimplifier = IoCContainer.ResolveMain<ICurveSimplifier>();
        // The points from each curve are concatenated, simplified as a whole, and then closed into
        // a CurveLoop.
        return curveLoops.Select(loop => CurveLoop.Create(curveSimplifier.Simplify(_document, loop.SelectMany(curve => Initialise(curve)).ToList()))).ToList();
    }

    private IList<XYZ> Initialise(Curve curve)
    {
        IList<XYZ> tessellate = curve.Tessellate();
        // Drops the last tessellated point, because the next curve starts there. A line
        // tessellates to two points and keeps one, so joins are not doubled.
        return tessellate.ToList().GetRange(0, tessellate.Count - 1);
    }

    private static XYZ GetPoint(Point64 p)
    {
        return new XYZ(UnitUtils.Convert(1.0 * p.X / 1000000, DisplayUnitType.DUT_METERS, DisplayUnitType.DUT_DECIMAL_FEET),
            UnitUtils.Convert(1.0 * p.Y / 1000000, DisplayUnitType.DUT_METERS, DisplayUnitType.DUT_DECIMAL_FEET), 0);
    }

    private static XYZ GetPoint(PointD p)
    {
        // Keeps the coordinates as they are, at z = 0, with no unit conversion.
        return new XYZ(p.x, p.y, 0);
    }

    private CurveLoop InitialiseCurveLoop(Path64 listOfPoints)
    {
        List<XYZ> convertedPoints = listOfPoints.ToList().Select(GetPoint).ToList();
        IList<XYZ> distinctPoints = IoCContainer.ResolveMain<IRTreeXYZComparer>().InitialiseAndDistinct(convertedPoints, 0.0032808398950131233, true);
        return InitialiseCurveLoop(distinctPoints);
    }

    private CurveLoop InitialiseCurveLoop(PathD listOfPoints)
    {
        List<XYZ> convertedPoints = listOfPoints.ToList().Select(GetPoint).ToList();
        // Merges points that lie within the fixed tolerance of each other before lines are built,
        // so consecutive points are not near-identical when passed to Line.CreateBound.
        IList<XYZ> distinctPoints = IoCContainer.ResolveMain<IRTreeXYZComparer>().InitialiseAndDistinct(convertedPoints, 0.0032808398950131233, true);
        return InitialiseCurveLoop(distinctPoints);
    }

    private CurveLoop InitialiseCurveLoop(IList<XYZ> distinctPoints)
    {
        CurveLoop curveLoop = new CurveLoop();
        for (int i = 0; i < distinctPoints.Count; i++)
        {
            int nextIndex = i == distinctPoints.Count - 1 ? 0 : i + 1;
            Line line = Line.CreateBound(distinctPoints[i], distinctPoints[nextIndex]);
            curveLoop.Append(line);
        }
        return curveLoop;
    }
}
