/*
 * Builds the curve that rounds off a polyline vertex in Revit: a fillet arc of fixed radius, a
 * preview arc from a start tangent, a spiral transition chain, or a vertical parabola. The two
 * CreateAssociated methods read a control or vertex point's curve parameters and choose between
 * the arc path and the transition path. They write the result into that point's AssociatedCurve
 * and, for transitions, its MultiJSONCurve. The arc path runs through CreateArcWithFixedRadius,
 * which uses SameSide to pick offset directions. Transitions go through CreateTrajectorySpiral or
 * CreateVerticalCurve and TransitionCreationFactory. Most failures end in null or an empty list
 * rather than an exception.
 */
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.Modes.Core;
using AlignmentCreator.Common.Modes.EditMode.Data.Profile;
using AlignmentCreator.Common.Modes.EditMode.Data.Trajectory;
using AlignmentCreator.Extensions;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using InsertCivilData;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;
using InsertCivilData.Entities.SpiralManagerNS;
using InsertCivilData.TransitionCreationFactoryNS;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlignmentCreator.Geometry.Curves
{
public static class CurveCreation
{
/// <summary>
/// Evaluates the plan (XY) line equation of a at point b; true means b lies to the right of a's
/// direction, and a point on the line gives false. For a from (0,0) to (1,0), point (0,-1) gives 1
/// (true) and (0,1) gives -1 (false).
/// </summary>
private static bool SameSide(Line a, XYZ b)
{
double d1 = a.GetEndPoint(0).X;
double b1 = a.GetEndPoint(0).Y;
double d2 = a.GetEndPoint(1).X;
double b2 = a.GetEndPoint(1).Y;
var A = b2 - b1;
var B = d1 - d2;
var C = d2 * b1 - d1 * b2;
var sign = A * b.X + B * b.Y + C > 0;
return sign;
}

/// <summary>
/// Fits an arc of the given radius tangent to the first and last guide lines. The out lists receive
/// all guide lines, the two tangent points, and preview stubs from the vertex to those points. For
/// (0,0),(10,0),(10,10) with radius 2, the center is (8,2) and the arc runs from (8,0) to (10,2).
/// </summary>
public static Arc? CreateArcWithFixedRadius(IList<XYZ> points,
double radius,
out List<Line> fullGuideLines,
out List<XYZ> pointsGuideLinesAsPartOfPath,
out List<Line> guideLinesAsPreview)
{
fullGuideLines = new List<Line>();
pointsGuideLinesAsPartOfPath = new List<XYZ>();
guideLinesAsPreview = new List<Line>();

if (radius.Equals(0))
return null;

if (points.Count < 3)
return null;

var lines = new List<Line>();
for (var i = 0; i < points.Count - 1; ++i)
{
// Segments shorter than the tolerance are dropped, so nearly duplicate points do not yield
// degenerate lines.
if (points[i].DistanceTo(points[i + 1]) >= GeometrySettings.ShortCurveTolerance)
lines.Add(Line.CreateBound(points[i], points[i + 1]));
}

fullGuideLines = lines;

if (!lines.Any())
return null;

// Parallel or opposite legs have no fillet. If only one segment survives, first and last are the
// same line and this also returns null.
if (lines.First().Direction.Normalized(6).IsAlmostEqualTo(lines.Last().Direction.Normalized(6)) ||
lines.First().Direction.Normalized(6).IsAlmostEqualTo(lines.Last().Direction.Normalized(6).Negate()))
return null;

Arc? arc = null;
try
{
var startPoint = lines.First().GetEndPoint(0);
var midPoint = lines.First().GetEndPoint(1);
var endPoint = lines.Last().GetEndPoint(1);

var v1 = (midPoint.Subtract(startPoint)).Normalize();
var v2 = (endPoint.Subtract(startPoint)).Normalize();

// The plane normal is forced upward so that the cross products below give a consistent right-hand
// side.
var normal = v1.CrossProduct(v2).Normalize();
if (normal.Z < 0)
normal = normal.Negate();

// direction × up points to the right of each leg. SameSide flips it so that v3 points toward the
// last end point and v4 toward the first start point, i.e. into the bend.
var v3 = lines.First().Direction.CrossProduct(normal);
var v4 = lines.Last().Direction.CrossProduct(normal);

if (!SameSide(lines.First(), lines.Last().GetEndPoint(1)))
v3 = v3.Negate();

if (!SameSide(lines.Last(), lines.First().GetEndPoint(0)))
v4 = v4.Negate();

// Shifting each leg inward by the radius makes their intersection the one point that is exactly
// radius away from both legs: the arc center.
var line1Transformed = lines.First().CreateTransformed(Transform.CreateTranslation(v3 * radius));
var line2Transformed = lines.Last().CreateTransformed(Transform.CreateTranslation(v4 * radius));

line1Transformed.MakeUnbound();
line2Transformed.MakeUnbound();

var comparison = line1Transformed.Intersect(line2Transformed, out var results);
if (!comparison.Equals(SetComparisonResult.Overlap))
return null;
var arcCenter = results[0].XYZPoint;
// The perpendicular from the center meets the bound leg at the tangent point. If that foot falls
// beyond the segment, the radius is too large and null is returned.
comparison = lines.First().Intersect(Line.CreateUnbound(arcCenter, v3.Negate()), out results);
if (!comparison.Equals(SetComparisonResult.Overlap))
return null;
var trimPoint1 = results[0].XYZPoint;
comparison = lines.Last().Intersect(Line.CreateUnbound(arcCenter, v4.Negate()), out results);
if (!comparison.Equals(SetComparisonResult.Overlap))
return null;

var trimPoint2 = results.Cast<IntersectionResult>().First().XYZPoint;
var midPointForTrimmedLine = trimPoint1.Add(trimPoint2).Multiply(0.5);

// The third point for Arc.Create is the chord midpoint pushed out to the circle, e.g. (9,1)
// becomes about (9.414,0.586), which selects the short arc.
var midPointForArc = arcCenter +
(midPointForTrimmedLine.Subtract(arcCenter)).Normalize() * radius;
arc = Arc.Create(trimPoint1, trimPoint2, midPointForArc);

// Both stubs start at the first line's end point, which is the shared vertex when three points are
// given.
if (lines.First().GetEndPoint(1).DistanceTo(trimPoint1) >= GeometrySettings.ShortCurveTolerance)
guideLinesAsPreview.Add(Line.CreateBound(lines.First().GetEndPoint(1), trimPoint1));
if (lines.First().GetEndPoint(1).DistanceTo(trimPoint2) >= GeometrySettings.ShortCurveTolerance)
guideLinesAsPreview.Add(Line.CreateBound(lines.First().GetEndPoint(1), trimPoint2));
pointsGuideLinesAsPartOfPath.Add(trimPoint1);
pointsGuideLinesAsPartOfPath.Add(trimPoint2);
}
catch (Exception) { }

return arc;
}

public static Line? CreateStraightLine(List<XYZ> points)
{
// Only the first and last points count; intermediate points are ignored.
if (points.First().DistanceTo(points.Last()) < GeometrySettings.ShortCurveTolerance)
return null;

return Line.CreateBound(points.First(), points.Last());
}

/// <summary>
/// Returns an arc that leaves p1 along tangentDirection and ends at p3, or a straight line when no
/// tangent is given. Any failure gives null.
/// </summary>
public static Curve? CreatePreviewTangent(List<XYZ> points, XYZ tangentDirection)
{
try
{
if (!points.Any())
return null;

if (tangentDirection == null)
return CreateStraightLine(points);

var p1 = points.First();
var p3 = points.Last();

var v1 = tangentDirection;
var normal = XYZ.BasisZ.CrossProduct(v1).Normalize();

// The center lies on the plan perpendicular to the tangent through p1.
var tangentIn = Line.CreateUnbound(p1, normal);

var v2 = (p3 - p1).Normalize();
normal = XYZ.BasisZ.CrossProduct(v2).Normalize();

var midPoint = (p3 + p1) * 0.5;
// The perpendicular bisector of the chord also holds the center. If p3 lies on the tangent line
// the two are parallel and no arc is returned.
var tangentOut = Line.CreateUnbound(midPoint, normal);

if (tangentIn.Intersect(tangentOut, out IntersectionResultArray results) !=
SetComparisonResult.Overlap)
return null;

var p2 = results.Cast<IntersectionResult>().FirstOrDefault()?.XYZPoint;

if (p2 == null)
return null;
var radius = p2.DistanceTo(p1);
var middlePoint = p2 + (midPoint - p2).Normalize() * radius;


// Compares turning senses: the tangent relative to the radius, and the chord midpoint relative to
// the radius. If they differ, the middle point moves to the far side, so Arc.Create builds the
// major arc that still starts along the tangent. Example: p1 (0,0), tangent +X, p3 (2,2) gives
// center (0,2); both Z values are 1, so the minor arc is kept.
var v = (p1 - p2).Normalize().CrossProduct(v1);
var vec1 = midPoint - p2;
var vec2 = (p1 - p2).Normalize().CrossProduct(vec1);

if (Math.Sign(v.Z) != Math.Sign(vec2.Z))
middlePoint = p2 - (midPoint - p2).Normalize() * radius;


var arc = Arc.Create(p1, p3, middlePoint);
return arc;
}
catch
{
return null;
}
}

/// <summary>
/// Only the first three points are used, as the incoming and outgoing legs.
/// </summary>
public static IList<JSONCurve> CreateTrajectorySpiral(IList<XYZ> points, TransitionCreationOptions? transitionCreationOptions)
{
if (points.Count < 3 || transitionCreationOptions == null)
return new List<JSONCurve>();

// Unlike the guard above, which returns an empty list, too-short legs return null.
if (points[0].DistanceTo(points[1]) < GeometrySettings.ShortCurveTolerance ||
points[1].DistanceTo(points[2]) < GeometrySettings.ShortCurveTolerance)
return null;

var lines = new List<Line>();
lines.Add(Line.CreateBound(points[0], points[1]));
lines.Add(Line.CreateBound(points[1], points[2]));

// These flags are switched off on the caller's options object itself, so the caller's
// TransitionCreationOptions keeps the change.
if (transitionCreationOptions.SpiralLengthIn <= 0)
transitionCreationOptions.CreateSpiralIn = false;

if (transitionCreationOptions.Radius <= 0)
transitionCreationOptions.CreateArc = false;

if (transitionCreationOptions.SpiralLengthOut <= 0)
transitionCreationOptions.CreateSpiralOut = false;

try
{
var result =
TransitionCreationFactory.CreateAlignmentTransitionCurves(
new JSONLine(lines.First()),
new JSONLine(lines.Last()),
transitionCreationOptions);
return result.IsSucceeded ? result.Curves : new List<JSONCurve>();
}
catch (Exception) { }
return new List<JSONCurve>();
}

/// <summary>
/// Builds a single parabola between two profile legs, reusing SpiralLengthIn and SpiralLengthOut as
/// parabola lengths.
/// </summary>
public static JSONCurve? CreateVerticalCurve(IList<XYZ> points, CurveParameters? curveParameters)
{
if (points.Count < 3 || curveParameters == null)
return null;

// Z is dropped so that only X and Y carry the profile. The reassignment leaves the caller's list
// untouched.
points = points.Select(pr => new XYZ(pr.X, pr.Y, 0)).ToList();

if (points[0].DistanceTo(points[1]) < GeometrySettings.ShortCurveTolerance ||
points[1].DistanceTo(points[2]) < GeometrySettings.ShortCurveTolerance)
return null;

var lines = new List<Line>();
lines.Add(Line.CreateBound(points[0], points[1]));
lines.Add(Line.CreateBound(points[1], points[2]));

// Rounding to six decimals treats 50.0000001 and 50 as equal, which selects the symmetric
// parabola.
var isLengthEqual = Math.Round(curveParameters.TransitionCreationOptions.SpiralLengthIn, 6)
.Equals(Math.Round(curveParameters.TransitionCreationOptions.SpiralLengthOut, 6));

try
{
if (isLengthEqual && curveParameters.TransitionCreationOptions.SpiralLengthIn > 0)
{
var result = TransitionCreationFactory.CreateVerticalSymmetricParabola(
new JSONLine(lines.First()),
new JSONLine(lines.Last()),
TransitionCreationFactory.SymmetricParabolaParam.Length,
curveParameters.TransitionCreationOptions.SpiralLengthIn);
return result.IsSucceeded ? result.Curves.FirstOrDefault() : null;
}
if (curveParameters.TransitionCreationOptions.SpiralLengthIn > 0 &&
curveParameters.TransitionCreationOptions.SpiralLengthOut > 0)
{
var result = TransitionCreationFactory.CreateVerticalAsymmetricParabola(
new JSONLine(lines.First()),
new JSONLine(lines.Last()),
curveParameters.TransitionCreationOptions.SpiralLengthIn,
curveParameters.TransitionCreationOptions.SpiralLengthOut);
return result.IsSucceeded ? result.Curves.FirstOrDefault() : null;
}
}
catch { }
return null;
}

/// <summary>
/// With too few points, missing options, CreateArc off or a radius of zero or less, the associated
/// curve is cleared. For type Various the transition branch is skipped and AssociatedCurve keeps
/// its value.
/// </summary>
public static void CreateAssociatedTrajectoryCurve(IList<XYZ> points, ControlPoint? controlPoint)
{
if (points.Count < 3 ||
controlPoint?.CurveParameters?.TransitionCreationOptions == null ||
!controlPoint.CurveParameters.TransitionCreationOptions.CreateArc ||
controlPoint.CurveParameters.TransitionCreationOptions.Radius <= 0)
{
if (controlPoint != null)
controlPoint.AssociatedCurve = null;
return;
}

// A plain arc is used when the type is Arc, or when neither spiral is both enabled and of nonzero
// length. MultiJSONCurve is not updated on this path.
if (controlPoint.CurveParameters.CurveType.Equals(AssociatedSpiralType.Arc) ||
(!controlPoint.CurveParameters.TransitionCreationOptions.CreateSpiralIn ||
controlPoint.CurveParameters.TransitionCreationOptions.SpiralLengthIn.Equals(0)) &&
(!controlPoint.CurveParameters.TransitionCreationOptions.CreateSpiralOut ||
controlPoint.CurveParameters.TransitionCreationOptions.SpiralLengthOut.Equals(0)))
{
controlPoint.AssociatedCurve = CurveCreation.CreateArcWithFixedRadius(points, controlPoint.CurveParameters.TransitionCreationOptions.Radius,
out _, out _, out _);
}
else if (!controlPoint.CurveParameters.CurveType.Equals(AssociatedSpiralType.Various))
{
try
{
// If the legs are too short, CreateTrajectorySpiral returns null. Any then throws, and the catch
// below clears the curve.
var multiCurve = CreateTrajectorySpiral(points,
controlPoint?.CurveParameters?.TransitionCreationOptions);
if (multiCurve.Any())
{
controlPoint.MultiJSONCurve = new MultiJSONCurve(multiCurve);
// A single piece is stored as is. Several pieces are tessellated, near-duplicate joint points are
// merged, and the result becomes one non-periodic Hermite spline.
var curves = multiCurve.Select(pr => pr.GetCurve()).Where(pr => pr != null);
if (!curves.Any())
{
controlPoint.AssociatedCurve = null;
return;
}
var count = curves.Count();
if (count.Equals(1))
controlPoint.AssociatedCurve = curves.FirstOrDefault();
else
controlPoint.AssociatedCurve = HermiteSpline.Create((IList<XYZ>)curves.SelectMany(t => t.Tessellate()).DistinctByDistance(GeometrySettings.ShortCurveTolerance), false);
}
else
controlPoint.AssociatedCurve = null;
}
catch (Exception)
{
controlPoint.AssociatedCurve = null;
}
}

// An Arc-type point with zero radius never keeps a curve.
if (controlPoint.CurveParameters.CurveType.Equals(AssociatedSpiralType.Arc) && controlPoint.CurveParameters.TransitionCreationOptions.Radius.Equals(0))
controlPoint.AssociatedCurve = null;
}

/// <summary>
/// Same branching as the trajectory version, but the transition is a vertical parabola placed into
/// the vertical XZ plane.
/// </summary>
public static void CreateAssociatedVerticalCurve(IList<XYZ>? points, VertexPoint? vertexPoint)
{
if (points.Count < 3 ||
vertexPoint?.CurveParameters?.TransitionCreationOptions == null ||
!vertexPoint.CurveParameters.TransitionCreationOptions.CreateArc ||
vertexPoint.CurveParameters.TransitionCreationOptions.Radius <= 0)
{
if (vertexPoint != null)
vertexPoint.AssociatedCurve = null;
return;
}

if (vertexPoint.CurveParameters.CurveType.Equals(AssociatedSpiralType.Arc) ||
(!vertexPoint.CurveParameters.TransitionCreationOptions.CreateSpiralIn ||
vertexPoint.CurveParameters.TransitionCreationOptions.SpiralLengthIn.Equals(0)) &&
(!vertexPoint.CurveParameters.TransitionCreationOptions.CreateSpiralOut ||
vertexPoint.CurveParameters.TransitionCreationOptions.SpiralLengthOut.Equals(0)))
{
vertexPoint.AssociatedCurve = CurveCreation.CreateArcWithFixedRadius(points, vertexPoint.CurveParameters.TransitionCreationOptions.Radius,
out _, out _, out _);
}
else
{
var VTLCurve = CreateVerticalCurve(points, vertexPoint.CurveParameters);

Curve curve = null;
try
{
// An exception while converting the JSON curve leaves curve null, so AssociatedCurve is cleared
// and MultiJSONCurve keeps its old value.
curve = VTLCurve?.GetCurve();
}
catch
{ }
if (curve != null)
{
// Swapping the Y and Z bases maps (x,y,z) to (x,z,y). The flattened profile point (100,5,0)
// becomes (100,0,5), so profile Y becomes elevation.
var transform = Transform.Identity;

transform.BasisX = XYZ.BasisX;
transform.BasisY = XYZ.BasisZ;
transform.BasisZ = XYZ.BasisY;

curve = curve.CreateTransformed(transform);

// The stored JSON curve stays in the flat profile plane; only AssociatedCurve is transformed.
vertexPoint.MultiJSONCurve = new MultiJSONCurve(new List<JSONCurve> { VTLCurve });

}

vertexPoint.AssociatedCurve = curve;
}
}
}
}
