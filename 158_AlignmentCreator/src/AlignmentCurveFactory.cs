/*
 * Builds the next ControlledCurve for an EnvAlignment from the last of its drawing control points.
 * The curve can be a fixed-radius arc, a tangent arc or a straight line. Both arc builders fall
 * back to a straight line between the last two control points when their preconditions fail or
 * CurveCreation returns no arc. The type of the alignment's last curve controls how many control
 * points the fixed-radius arc takes. The previous curve's geometry sets the fixed-radius arc's
 * start point and the tangent arc's starting direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using AlignmentCreator.Common.Data.Entities.AlignmentData;
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.Modes.DrawingMode.Data.InternalAlignmentDrawer;
using AlignmentCreator.Extensions;
using AlignmentCreator.Geometry.Curves;

internal static class AlignmentCurveFactory
{
    #region Calculate the first curve of Fixed Radius

    /// <summary>
    /// Calculate the first Fixed Radius of the Env Alignment.
    /// </summary>
    /// <param name="fixedRadius">The radius of the arc.</param>
    /// <param name="envAlignment">The alignment that has the Tangent arc.</param>
    /// <returns>The new Fixed Radius.</returns>
    public static ControlledCurve CreateFixedRadiusCurve(double fixedRadius, EnvAlignment envAlignment)
    {
        // A radius of zero or less skips the arc entirely and drops through to the straight-line
        // fallback at the end.
        if (fixedRadius >0)
        {
            var mainParameters = new List<DrawingPoint>();

            // If there is a tangent arc as last curve;
            if (envAlignment.ControlledCurves.LastOrDefault()?.CurveType.Equals(CurveType.TangentArc) ==true) 
                mainParameters = envAlignment.DrawingControlPoints.GetLastItems(2);
            // If the last curve is Fixed - get the start, arc point and end
            else
                mainParameters = envAlignment.DrawingControlPoints.GetLastItems(3);

            var controlPoints = mainParameters.Select(dp => dp.Position).ToList();
            // The new arc starts where the previous curve's path guide points end, or at the
            // previous curve's start point (GetEndPoint(0)) when it has no guide points.
            var firstPointFromCurveArea = envAlignment.ControlledCurves.LastOrDefault()?.PointsGuideLinesAsPartOfPath.LastOrDefault() 
                                          ?? envAlignment.ControlledCurves.LastOrDefault()?.Curve.GetEndPoint(0);
            // The first control point is replaced so the arc joins the previous curve, e.g. [A, B,
            // C] becomes [P, B, C], or [B, C] becomes [P, C] after a tangent arc.
            if (firstPointFromCurveArea != null && CollectionUtilities.AnyItems(controlPoints))
            {
                controlPoints.RemoveAt(0);
                controlPoints.Insert(0, firstPointFromCurveArea);
            }
            // Besides the arc, CurveCreation returns three guide-line sets through out parameters,
            // and these are stored on the result.
            var newArc = CurveCreation.CreateArcWithFixedRadius(controlPoints, fixedRadius, 
                out var linesFullLength, out var pointsGuideLinesAsPartOfPath, out var guideLinesAsPreview);
            if(newArc!=null)
            {
                // The stored parameters are the original drawing points, not the adjusted
                // positions used to build the arc.
                return new ControlledCurve(mainParameters, newArc)
                { 
                    FullGuideLines        = linesFullLength, 
                    PointsGuideLinesAsPartOfPath = pointsGuideLinesAsPartOfPath, 
                    GuideLinesAsPreview   = guideLinesAsPreview, 
                    CurveType             = CurveType.ArcWithFixedRadius
                };
            }
        }
        return CreateStraightCurve(envAlignment.DrawingControlPoints.GetLastItems(2));
    }
    #endregion

    #region Calculate first line

    /// <summary>
    /// Creates a straight line between two control points. The result will be an ControlledCurve with Line.
    /// </summary>
    /// <param name="drawingPoints">The control points with the information about if it is a center point.</param>
    /// <returns>The new controlled curve with the line, or null.</returns>
    public static ControlledCurve CreateStraightCurve(List<DrawingPoint> drawingPoints)
    {
        // Only exactly two points give a line; any other count, including zero, returns null.
        if (drawingPoints.Count.Equals(2))
        {
            var line = CurveCreation.CreateStraightLine(drawingPoints.Select(d => d.Position).ToList());
            if (line != null)
            {
                // The line is its own full guide line.
                return new ControlledCurve(drawingPoints, line)
                { 
                    FullGuideLines  = new List<Line>() { line }, 
                    CurveType       = CurveType.Line 
                };
            }
            return null;
        }
        return null;
    }

    #endregion

    #region Calculate Last Tangent ARC

    /// <summary>
    /// Builds an arc tangent to the end of the previous curve, falling back to a straight line when
    /// it cannot.
    /// </summary>
    public static ControlledCurve CreateTangentCurve(EnvAlignment envAlignment)
    {
        // It needs at least three control points and an existing curve, because the tangent
        // direction comes from that curve.
        if (envAlignment.DrawingControlPoints.Count >= 3 && CollectionUtilities.AnyItems(envAlignment.ControlledCurves))
        {
            #region Make the tangent arc the new env element

            // Two closely spaced points at the end of the previous curve give its end direction,
            // from the first point towards the second.
            var pointsToGetTheSlopeFrom =
                envAlignment.ControlledCurves.Last().Curve
                    .GetLastDividedPoints(0.001, 2);
            var normalisedSlope =
                pointsToGetTheSlopeFrom.Last().Subtract(pointsToGetTheSlopeFrom.First()).Normalize();

            var mainParameters = envAlignment.DrawingControlPoints.GetLastItems(3);
            var controlPoints = mainParameters.Select(d => d.Position).ToList();

            // Only the last two of the three control points define the arc; the first is kept only
            // in the stored parameters.
            var newArc = CurveCreation.CreatePreviewTangent(
                new List<XYZ>()
                    { controlPoints[1],
                        controlPoints[2]
                    },
                normalisedSlope);
            if (newArc != null)
            {
                return new ControlledCurve(mainParameters, newArc)
                {
                    Curve                   = newArc,
                    FullGuideLines          = new List<Line>(),
                    GuideLinesAsPreview     = new List<Line>(),
                    CurveType = CurveType.TangentArc
                };
            }

            return CreateStraightCurve(envAlignment.DrawingControlPoints.GetLastItems(2));
        }
        #endregion
        return CreateStraightCurve(envAlignment.DrawingControlPoints.GetLastItems(2));
    }

    #endregion
}
