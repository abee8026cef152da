/*
 * Computes the 3D points of a curb ramp cut into a picked slab edge, then reshapes the slab with
 * them. A RampPoints object holding a left and a right OneSidePoints is built from
 * DataFromSelection by InitializeRampPoints or InitializeRampPointsManual, and each later step
 * fills it in place. SearchingStartPointsForRamp sets each StartingPointBot.
 * SearchingOtherPointsForRamp, or its Manual variant when RampRunning is already known, derives
 * RampRunning, the flare centres and the SideFlareOnEdge points, and the two Check methods report
 * degenerate input. AddPointsToElement comes last: it draws nothing unless all six key points are
 * set, and it wraps its slab edits in one transaction group that is either assimilated or rolled
 * back.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurbRampCreator.Common;
using CurbRampCreator.Entities;
using CurbRampCreator.FailureHandling;
using CurbRampCreator.Handlers;
using CurbRampCreator.Storage;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace CurbRampCreator.Main
{
    /// <summary>
    /// Holds no state of its own; each method reads the DataFromSelection and writes into the
    /// RampPoints it is given, so the order of calls decides which fields are set.
    /// </summary>
    public static class RampPointsCalculationBL
    {
        #region RampPointsCalculation
        /// <summary>
        /// Method for searching flare points of ramps whose running points are already set
        /// </summary>
        /// <param name="uiapp">Revit object</param>
        /// <param name="res">Ramp points</param>
        /// <param name="slopeRunning">Ramp Slope</param>
        /// <param name="withoutFlaresLength">Flare length</param>
        /// <param name="slopeFlares">Flare Slope</param>
        /// <param name="dataFromSelection">Data from selection</param>
        public static void SearchingOtherPointsForRampManual(Autodesk.Revit.UI.UIApplication uiapp, RampPoints res, double slopeRunning, double withoutFlaresLength, double slopeFlares, DataFromSelection dataFromSelection)
        {
            Document doc = uiapp.ActiveUIDocument.Document;

            // Returns the orthogonal foot of a point on the plane. Plane.Project yields the
            // point's UV coordinates in the plane's own frame, and rebuilding Origin + U*XVec +
            // V*YVec drops the off-plane part. For a plane at Z=0 with origin (0,0,0), XVec
            // (1,0,0) and YVec (0,1,0), the point (2,3,5) gives UV (2,3) and comes back as
            // (2,3,0).
            XYZ ProjectOnPlane(Autodesk.Revit.DB.Plane plane, XYZ point)
            {
                UV uv = null;
                double distance = 0;
                plane.Project(point, out uv, out distance);
                return plane.Origin + uv.U * plane.XVec + uv.V * plane.YVec;
            }

            // Builds the four corners of a large search quadrilateral in the plane of
            // StartingPointBot, RampRunning and CenterSideFlareOnFace; the quadrilateral is later
            // intersected with the picked edge. It needs CenterSideFlareOnFace already set, and
            // the three points must not be collinear, otherwise they define no plane. Writing R
            // for RampRunning, C for the far flare point and S for the far starting point, the
            // corners come out as R+S−C, R+C−S, C and 2S−C. These form a parallelogram with one
            // side centred on R and the opposite side centred on S.
            void CalculateSearchPoints(OneSidePoints side)
            {
                Autodesk.Revit.DB.Plane plane = Autodesk.Revit.DB.Plane.CreateByThreePoints(side.StartingPointBot, side.RampRunning, side.CenterSideFlareOnFace);
                XYZ toFlareVector = (side.CenterSideFlareOnFace - side.RampRunning).Normalize();
                // C lies on the ray from RampRunning through CenterSideFlareOnFace, pushed past
                // the flare centre by twice the running length L = |RampRunning −
                // StartingPointBot|. With L = 4 and the flare centre 3 from RampRunning, C ends up
                // 3 + 8 = 11 from RampRunning.
                side.PointForSearchingFromCenter = side.CenterSideFlareOnFace + toFlareVector * 2 * side.RampRunning.DistanceTo(side.StartingPointBot);
                XYZ toStartingBotVector = (side.StartingPointBot - side.RampRunning).Normalize();
                // S continues the running line past StartingPointBot by L, so it sits 2L from
                // RampRunning on the far side of StartingPointBot.
                side.PointForSearchingFromStartingBot = side.StartingPointBot + toStartingBotVector * side.RampRunning.DistanceTo(side.StartingPointBot);

                // Both points lie on lines through two of the plane's defining points, so they are
                // already in the plane; the projection only snaps them onto it numerically.
                side.PointForSearchingFromCenterProjected = ProjectOnPlane(plane, side.PointForSearchingFromCenter);
                side.PointForSearchingFromStartingBotProjected = ProjectOnPlane(plane, side.PointForSearchingFromStartingBot);

                // Reflecting S through the midpoint M of RampRunning and C gives N = 2M − S = R +
                // C − S, because the unit direction times the distance below is just M − S. In
                // plan, R = (0,0), S = (4,0) and C = (0,6) give M = (0,3) and N = (−4,6).
                XYZ midPoint = Line.CreateBound(side.RampRunning, side.PointForSearchingFromCenterProjected).Evaluate(0.5, true);
                XYZ fromStartingBotToMid = (midPoint - side.PointForSearchingFromStartingBotProjected).Normalize();
                double distanceToMid = midPoint.DistanceTo(side.PointForSearchingFromStartingBotProjected);
                side.PointForSearchingFromCenterNegate = midPoint + fromStartingBotToMid * distanceToMid;
                side.PointForSearchingFromCenterProjectedNegate = ProjectOnPlane(plane, side.PointForSearchingFromCenterNegate);

                // Mirroring N through R and C through S gives the two remaining corners, R + (R −
                // N) and S + (S − C). Continuing the example they are (4,−6) and (8,−6). The face
                // (4,−6), (−4,6), (0,6), (8,−6) then has R at the middle of its first side and S
                // at the middle of its third.
                XYZ runningOffset = side.RampRunning - side.PointForSearchingFromCenterProjectedNegate;
                XYZ startingBotOffset = side.PointForSearchingFromStartingBotProjected - side.PointForSearchingFromCenterProjected;
                side.FromCenterNegateToRunningPointProjected = ProjectOnPlane(plane, side.RampRunning + runningOffset);
                side.FromCenterToStartingPointProjected = ProjectOnPlane(plane, side.PointForSearchingFromStartingBotProjected + startingBotOffset);
            }

            // Turns the four search corners into a face. A single tessellated face is built and
            // the first face of the resulting solid is returned. When the builder produces no face
            // set, or its outcome is Nothing, null is returned and the caller skips the edge
            // intersection for both sides.
            Face BuildSearchFace(OneSidePoints side)
            {
                Face face = null;
                TessellatedShapeBuilder builder = new TessellatedShapeBuilder();
                TessellatedFace tessellatedFace =
                       new TessellatedFace(
                           new List<XYZ>() { side.FromCenterNegateToRunningPointProjected, side.PointForSearchingFromCenterProjectedNegate,
                                side.PointForSearchingFromCenterProjected, side.FromCenterToStartingPointProjected
                       }, ElementId.InvalidElementId);

                builder.OpenConnectedFaceSet(true);
                builder.AddFace(tessellatedFace);
                builder.CloseConnectedFaceSet();

                // With Abort as the fallback, a build that cannot reach the Solid target produces
                // no geometry instead of a lesser result.
                builder.Target = TessellatedShapeBuilderTarget.Solid;
                builder.Fallback = TessellatedShapeBuilderFallback.Abort;
                builder.Build();

                TessellatedShapeBuilderResult result = builder.GetBuildResult();
                // Geometry is read only when at least one face set exists and the outcome is not
                // Nothing; otherwise face stays null.
                if (result.GetNumberOfFaceSets() > 0 && result.Outcome != TessellatedShapeBuilderOutcome.Nothing)
                {
                    // The first geometric object is taken as the solid, and its face at index 0 as
                    // the search face.
                    Solid solid = result.GetGeometricalObjects().First() as Solid;
                    face = solid.Faces.get_Item(0);
                }
                return face;
            }

            // In the manual path RampRunning is already fixed by the selection, so each running
            // line goes straight from StartingPointBot to it instead of being derived from a
            // slope.
            Curve leftRunningCurve = Line.CreateBound(res.LeftSide.StartingPointBot, res.LeftSide.RampRunning);
            Curve rightRunningCurve = Line.CreateBound(res.RightSide.StartingPointBot, res.RightSide.RampRunning);

            XYZ leftMidPoint = leftRunningCurve.Evaluate(0.5, true);
            XYZ rightMidPoint = rightRunningCurve.Evaluate(0.5, true);
            // Because the midpoint is halfway up the running line, FlareElevation is half the
            // rise: a StartingPointBot at Z 0 and a RampRunning at Z 0.5 give 0.25.
            res.LeftSide.FlareElevation = (leftMidPoint - res.LeftSide.StartingPointBot).Z;
            res.RightSide.FlareElevation = (rightMidPoint - res.RightSide.StartingPointBot).Z;
            // The manual path always takes its flare length directly from withoutFlaresLength.
            res.LeftSide.FlareLength = withoutFlaresLength;
            res.RightSide.FlareLength = withoutFlaresLength;

            // The left flare centre steps from the running midpoint against its
            // RampRunningTangent, and the right one along its tangent, each by FlareLength; each
            // is then raised by FlareElevation. For a horizontal tangent the centre ends at the
            // midpoint's Z plus half the rise, which is RampRunning's Z: 0.25 + 0.25 = 0.5 in the
            // example above.
            res.LeftSide.CenterSideFlareOnFace = leftMidPoint + res.LeftSide.RampRunningTangent.Negate() * res.LeftSide.FlareLength;
            res.LeftSide.CenterSideFlareOnFace = new XYZ(res.LeftSide.CenterSideFlareOnFace.X, res.LeftSide.CenterSideFlareOnFace.Y, res.LeftSide.CenterSideFlareOnFace.Z + res.LeftSide.FlareElevation);
            res.RightSide.CenterSideFlareOnFace = rightMidPoint + res.RightSide.RampRunningTangent * res.RightSide.FlareLength;
            res.RightSide.CenterSideFlareOnFace = new XYZ(res.RightSide.CenterSideFlareOnFace.X, res.RightSide.CenterSideFlareOnFace.Y, res.RightSide.CenterSideFlareOnFace.Z + res.RightSide.FlareElevation);

            // Must run after both flare centres are set, because the search plane and the far
            // flare point are built from CenterSideFlareOnFace.
            CalculateSearchPoints(res.LeftSide);
            CalculateSearchPoints(res.RightSide);

            Face leftFace = BuildSearchFace(res.LeftSide);
            Face rightFace = BuildSearchFace(res.RightSide);

            // Both faces must exist. If either build fails, neither SideFlareOnEdge is written,
            // and AddPointsToElement later reports the edge-point error.
            if (leftFace != null && rightFace != null)
            {
                IntersectionResultArray leftResults = null;
                // Only the first intersection with the picked edge is kept. The Size check runs
                // only when the result is not Disjoint, so the out array is read only when the
                // face meets the edge.
                if (leftFace.Intersect(dataFromSelection.PickedEdge, out leftResults) != SetComparisonResult.Disjoint && leftResults.Size > 0)
                {
                    res.LeftSide.SideFlareOnEdge = leftResults[0].XYZPoint;
                }

                IntersectionResultArray rightResults = null;
                if (rightFace.Intersect(dataFromSelection.PickedEdge, out rightResults) != SetComparisonResult.Disjoint && rightResults.Size > 0)
                {
                    res.RightSide.SideFlareOnEdge = rightResults[0].XYZPoint;
                }
            }
        }

        /// <summary>
        /// Method for searching running and flare points of ramps
        /// </summary>
        /// <param name="uiapp">Revit object</param>
        /// <param name="res">Ramp points</param>
        /// <param name="slopeRunning">Ramp Slope</param>
        /// <param name="withoutFlares">Use fixed flare length</param>
        /// <param name="withoutFlaresLength">Fixed flare length</param>
        /// <param name="slopeFlares">Flare Slope</param>
        /// <param name="dataFromSelection">Data from selection</param>
        public static void SearchingOtherPointsForRamp(Autodesk.Revit.UI.UIApplication uiapp, RampPoints res, double slopeRunning, bool withoutFlares, double withoutFlaresLength, double slopeFlares, DataFromSelection dataFromSelection)
        {
            Document doc = uiapp.ActiveUIDocument.Document;
            // RunningElevation is top minus bottom Z. When StartingPointBot came from rampHeight,
            // this equals −rampHeight, so its sign follows the direction of the drop.
            res.LeftSide.RunningElevation = (res.LeftSide.StartingPointTop - res.LeftSide.StartingPointBot).Z;
            res.RightSide.RunningElevation = (res.RightSide.StartingPointTop - res.RightSide.StartingPointBot).Z;

            // The running length is the horizontal run that climbs that rise at the given slope: a
            // rise of 0.5 at slope 0.0833 needs about 6. Abs keeps it positive whatever the sign
            // of the rise. slopeRunning must be non-zero, since zero makes the division infinite,
            // or NaN when the rise is also zero.
            res.LeftSide.RunningLength = Math.Abs(res.LeftSide.RunningElevation / slopeRunning);
            res.RightSide.RunningLength = Math.Abs(res.RightSide.RunningElevation / slopeRunning);
            // RampRunning is StartingPointBot moved by the running length along RampRunningVector,
            // then raised by RunningElevation, so for a horizontal vector it ends at
            // StartingPointTop's Z. CheckIfThereIsNoDifferenceBetweenStartEndElevation computes
            // this same point beforehand and tests that it is not within ShortCurveTolerance of
            // StartingPointBot.
            res.LeftSide.RampRunning = res.LeftSide.StartingPointBot + res.LeftSide.RampRunningVector * res.LeftSide.RunningLength;
            res.LeftSide.RampRunning = new XYZ(res.LeftSide.RampRunning.X, res.LeftSide.RampRunning.Y, res.LeftSide.RampRunning.Z + res.LeftSide.RunningElevation);
            res.RightSide.RampRunning = res.RightSide.StartingPointBot + res.RightSide.RampRunningVector * res.RightSide.RunningLength;
            res.RightSide.RampRunning = new XYZ(res.RightSide.RampRunning.X, res.RightSide.RampRunning.Y, res.RightSide.RampRunning.Z + res.RightSide.RunningElevation);
            // These bound lines need distinct end points; their midpoints below set the flare
            // heights.
            Curve curveFirst = Line.CreateBound(res.LeftSide.StartingPointBot, res.LeftSide.RampRunning);
            Curve curveSecond = Line.CreateBound(res.RightSide.StartingPointBot, res.RightSide.RampRunning);

            #region Search flare points

            // For a horizontal RampRunningVector, the midpoints make FlareElevation exactly half
            // of RunningElevation.
            XYZ midPointFirst = curveFirst.Evaluate(0.5, true);
            XYZ midPointSecond = curveSecond.Evaluate(0.5, true);
            res.LeftSide.FlareElevation = (midPointFirst - res.LeftSide.StartingPointBot).Z;
            res.RightSide.FlareElevation = (midPointSecond - res.RightSide.StartingPointBot).Z;
            //points for flares on the slope
            if (withoutFlares)
            {
                // With withoutFlares set, both sides use the fixed length regardless of
                // slopeFlares.
                res.LeftSide.FlareLength = withoutFlaresLength;
                res.RightSide.FlareLength = withoutFlaresLength;
            }
            else
            {
                // Otherwise each flare is made long enough to climb FlareElevation at slopeFlares:
                // a FlareElevation of 0.25 at slope 0.1 gives 2.5. A zero slopeFlares would make
                // this length infinite.
                res.LeftSide.FlareLength = Math.Abs(res.LeftSide.FlareElevation / slopeFlares);
                res.RightSide.FlareLength = Math.Abs(res.RightSide.FlareElevation / slopeFlares);
            }
            // Same placement as in the manual method: the left centre goes against the tangent and
            // the right one along it, and both are then raised by FlareElevation.
            res.LeftSide.CenterSideFlareOnFace = midPointFirst + res.LeftSide.RampRunningTangent.Negate() * res.LeftSide.FlareLength;
            res.LeftSide.CenterSideFlareOnFace = new XYZ(res.LeftSide.CenterSideFlareOnFace.X, res.LeftSide.CenterSideFlareOnFace.Y, res.LeftSide.CenterSideFlareOnFace.Z + res.LeftSide.FlareElevation);
            res.RightSide.CenterSideFlareOnFace = midPointSecond + res.RightSide.RampRunningTangent * res.RightSide.FlareLength;
            res.RightSide.CenterSideFlareOnFace = new XYZ(res.RightSide.CenterSideFlareOnFace.X, res.RightSide.CenterSideFlareOnFace.Y, res.RightSide.CenterSideFlareOnFace.Z + res.RightSide.FlareElevation);

            #endregion

            #region Search points on flares

            #region Left Side

            // The left-side block repeats, inline, the CalculateSearchPoints construction of the
            // manual method. It builds a plane through StartingPointBot, RampRunning and
            // CenterSideFlareOnFace, then the far points, the mirrored point and the two remaining
            // corners of the search parallelogram.
            Autodesk.Revit.DB.Plane plane = Autodesk.Revit.DB.Plane.CreateByThreePoints(res.LeftSide.StartingPointBot, res.LeftSide.RampRunning, res.LeftSide.CenterSideFlareOnFace);
            XYZ vectorFromRampRuToFlare = (res.LeftSide.CenterSideFlareOnFace - res.LeftSide.RampRunning).Normalize();
            // Far flare point: past the flare centre, away from RampRunning, by twice the running
            // line's length.
            res.LeftSide.PointForSearchingFromCenter = res.LeftSide.CenterSideFlareOnFace + vectorFromRampRuToFlare * 2 * res.LeftSide.RampRunning.DistanceTo(res.LeftSide.StartingPointBot);
            XYZ vectorFromRampRuToStaringBot = (res.LeftSide.StartingPointBot - res.LeftSide.RampRunning).Normalize();
            // Far starting point: past StartingPointBot by the running line's length, so two
            // running lengths from RampRunning.
            res.LeftSide.PointForSearchingFromStartingBot = res.LeftSide.StartingPointBot + vectorFromRampRuToStaringBot * res.LeftSide.RampRunning.DistanceTo(res.LeftSide.StartingPointBot);

            UV searchPointFromCenter = null;
            double dIntersection = 0;
            // Project, followed by rebuilding from Origin, XVec and YVec, gives the foot of the
            // point on the plane.
            plane.Project(res.LeftSide.PointForSearchingFromCenter, out searchPointFromCenter, out dIntersection);
            res.LeftSide.PointForSearchingFromCenterProjected = plane.Origin + searchPointFromCenter.U * plane.XVec + searchPointFromCenter.V * plane.YVec;

            UV searchPointFromStartingBot = null;
            double dIntersection2 = 0;
            plane.Project(res.LeftSide.PointForSearchingFromStartingBot, out searchPointFromStartingBot, out dIntersection2);
            res.LeftSide.PointForSearchingFromStartingBotProjected = plane.Origin + searchPointFromStartingBot.U * plane.XVec + searchPointFromStartingBot.V * plane.YVec;

            // The mirrored point is 2M − S, where M is the midpoint of RampRunning and the
            // projected far flare point, and S is the projected far starting point.
            Curve curve = Line.CreateBound(res.LeftSide.RampRunning, res.LeftSide.PointForSearchingFromCenterProjected);
            XYZ midCurvePoint = curve.Evaluate(0.5, true);
            XYZ Vector1_3 = (midCurvePoint - res.LeftSide.PointForSearchingFromStartingBotProjected).Normalize();
            double distMid1_3 = midCurvePoint.DistanceTo(res.LeftSide.PointForSearchingFromStartingBotProjected);
            res.LeftSide.PointForSearchingFromCenterNegate = midCurvePoint + Vector1_3 * distMid1_3;

            UV searchPointFromCenterNegate = null;
            double dIntersection3 = 0;
            plane.Project(res.LeftSide.PointForSearchingFromCenterNegate, out searchPointFromCenterNegate, out dIntersection3);
            res.LeftSide.PointForSearchingFromCenterProjectedNegate = plane.Origin + searchPointFromCenterNegate.U * plane.XVec + searchPointFromCenterNegate.V * plane.YVec;

            // These differences mirror the reflected point through RampRunning, and the far flare
            // point through the far starting point, giving the last two corners.
            XYZ vectorProjectionPointForSearchingFromCenterNegate = res.LeftSide.RampRunning - res.LeftSide.PointForSearchingFromCenterProjectedNegate;
            XYZ vectorProjectionPointForSearchingFromStartingBotProjected = res.LeftSide.PointForSearchingFromStartingBotProjected - res.LeftSide.PointForSearchingFromCenterProjected;


            XYZ searchPointForSearchingFromCenterNegateScnd = res.LeftSide.RampRunning + vectorProjectionPointForSearchingFromCenterNegate;
            XYZ searchPointForSearchingFromStartingBotScnd = res.LeftSide.PointForSearchingFromStartingBotProjected + vectorProjectionPointForSearchingFromStartingBotProjected;
            UV SearchPointForSearchingFromCenterNegateProjected = null;
            double dIntersection4 = 0;
            plane.Project(searchPointForSearchingFromCenterNegateScnd, out SearchPointForSearchingFromCenterNegateProjected, out dIntersection4);
            // Each mirrored corner is projected back onto the plane so that the four corners of
            // the tessellated face stay coplanar.
            res.LeftSide.FromCenterNegateToRunningPointProjected = plane.Origin + SearchPointForSearchingFromCenterNegateProjected.U * plane.XVec + SearchPointForSearchingFromCenterNegateProjected.V * plane.YVec;

            UV SearchPointForSearchingFromStarProjectedScnd = null;
            double dIntersection5 = 0;
            plane.Project(searchPointForSearchingFromStartingBotScnd, out SearchPointForSearchingFromStarProjectedScnd, out dIntersection5);
            res.LeftSide.FromCenterToStartingPointProjected = plane.Origin + SearchPointForSearchingFromStarProjectedScnd.U * plane.XVec + SearchPointForSearchingFromStarProjectedScnd.V * plane.YVec;
            #endregion
            #region Right Side


            // The right side uses its own plane and the same sequence of steps, so a change to the
            // left-side construction has to be repeated here to keep both flares consistent.
            Autodesk.Revit.DB.Plane planeSecond = Autodesk.Revit.DB.Plane.CreateByThreePoints(res.RightSide.StartingPointBot, res.RightSide.RampRunning, res.RightSide.CenterSideFlareOnFace);
            XYZ vectorFromRampRuToFlareSecond = (res.RightSide.CenterSideFlareOnFace - res.RightSide.RampRunning).Normalize();
            res.RightSide.PointForSearchingFromCenter = res.RightSide.CenterSideFlareOnFace + vectorFromRampRuToFlareSecond * 2 * res.RightSide.RampRunning.DistanceTo(res.RightSide.StartingPointBot);
            XYZ vectorFromRampRuToStaringBotSecond = (res.RightSide.StartingPointBot - res.RightSide.RampRunning).Normalize();
            res.RightSide.PointForSearchingFromStartingBot = res.RightSide.StartingPointBot + vectorFromRampRuToStaringBotSecond * res.RightSide.RampRunning.DistanceTo(res.RightSide.StartingPointBot);

            UV searchPointFromCenterSecond = null;
            double dIntersectionSecond = 0;
            planeSecond.Project(res.RightSide.PointForSearchingFromCenter, out searchPointFromCenterSecond, out dIntersectionSecond);
            res.RightSide.PointForSearchingFromCenterProjected = planeSecond.Origin + searchPointFromCenterSecond.U * planeSecond.XVec + searchPointFromCenterSecond.V * planeSecond.YVec;

            UV searchPointFromStartingBotSecond = null;
            double dIntersection2Second = 0;
            planeSecond.Project(res.RightSide.PointForSearchingFromStartingBot, out searchPointFromStartingBotSecond, out dIntersection2Second);
            res.RightSide.PointForSearchingFromStartingBotProjected = planeSecond.Origin + searchPointFromStartingBotSecond.U * planeSecond.XVec + searchPointFromStartingBotSecond.V * planeSecond.YVec;

            // As on the left, the reflection goes through the midpoint of RampRunning and the
            // projected far flare point.
            Curve curveSecondS = Line.CreateBound(res.RightSide.RampRunning, res.RightSide.PointForSearchingFromCenterProjected);
            XYZ midCurvePointSecond = curveSecondS.Evaluate(0.5, true);
            XYZ Vector1_3Second = (midCurvePointSecond - res.RightSide.PointForSearchingFromStartingBotProjected).Normalize();
            double distMid1_3Second = midCurvePointSecond.DistanceTo(res.RightSide.PointForSearchingFromStartingBotProjected);
            res.RightSide.PointForSearchingFromCenterNegate = midCurvePointSecond + Vector1_3Second * distMid1_3Second;

            UV searchPointFromCenterNegateSecond = null;
            double dIntersection3Second = 0;
            planeSecond.Project(res.RightSide.PointForSearchingFromCenterNegate, out searchPointFromCenterNegateSecond, out dIntersection3Second);
            res.RightSide.PointForSearchingFromCenterProjectedNegate = planeSecond.Origin + searchPointFromCenterNegateSecond.U * planeSecond.XVec + searchPointFromCenterNegateSecond.V * planeSecond.YVec;

            XYZ vectorProjectionPointForSearchingFromCenterNegateSecond = res.RightSide.RampRunning - res.RightSide.PointForSearchingFromCenterProjectedNegate;
            XYZ vectorProjectionPointForSearchingFromStartingBotProjectedSecond = res.RightSide.PointForSearchingFromStartingBotProjected - res.RightSide.PointForSearchingFromCenterProjected;


            XYZ searchPointForSearchingFromCenterNegateScndSecond = res.RightSide.RampRunning + vectorProjectionPointForSearchingFromCenterNegateSecond;
            XYZ searchPointForSearchingFromStartingBotScndSecond = res.RightSide.PointForSearchingFromStartingBotProjected + vectorProjectionPointForSearchingFromStartingBotProjectedSecond;
            UV SearchPointForSearchingFromCenterNegateProjectedSecond = null;
            double dIntersection4Second = 0;
            planeSecond.Project(searchPointForSearchingFromCenterNegateScndSecond, out SearchPointForSearchingFromCenterNegateProjectedSecond, out dIntersection4Second);
            res.RightSide.FromCenterNegateToRunningPointProjected = planeSecond.Origin + SearchPointForSearchingFromCenterNegateProjectedSecond.U * planeSecond.XVec + SearchPointForSearchingFromCenterNegateProjectedSecond.V * planeSecond.YVec;

            UV SearchPointForSearchingFromCenterProjectedScndSecond = null;
            double dIntersection5Second = 0;
            planeSecond.Project(searchPointForSearchingFromStartingBotScndSecond, out SearchPointForSearchingFromCenterProjectedScndSecond, out dIntersection5Second);
            res.RightSide.FromCenterToStartingPointProjected = planeSecond.Origin + SearchPointForSearchingFromCenterProjectedScndSecond.U * planeSecond.XVec + SearchPointForSearchingFromCenterProjectedScndSecond.V * planeSecond.YVec;

            #endregion

            #endregion

            #region intersection of edge and flares

            // Builds the left search face the same way as BuildSearchFace in the manual method;
            // the listed corner order walks round the parallelogram's edges.
            Face pickedFaceFirst = null;
            TessellatedShapeBuilder builderFirst = new TessellatedShapeBuilder();
            TessellatedFace aTessellatedFaceFirst =
                   new TessellatedFace(
                       new List<XYZ>() { res.LeftSide.FromCenterNegateToRunningPointProjected,res.LeftSide.PointForSearchingFromCenterProjectedNegate,
                            res.LeftSide.PointForSearchingFromCenterProjected,res.LeftSide.FromCenterToStartingPointProjected
                   }, ElementId.InvalidElementId);

            builderFirst.OpenConnectedFaceSet(true);
            builderFirst.AddFace(aTessellatedFaceFirst);
            builderFirst.CloseConnectedFaceSet();

            builderFirst.Target = TessellatedShapeBuilderTarget.Solid; // we want solid shape
            builderFirst.Fallback = TessellatedShapeBuilderFallback.Abort; // we want to abort if something wrong
            builderFirst.Build(); // go build shape, do not forget

            TessellatedShapeBuilderResult buildResult = builderFirst.GetBuildResult();
            Solid solidFirst = null;
            // pickedFaceFirst stays null when no face set is produced or the outcome is Nothing,
            // and the edge intersection below is then skipped.
            if (buildResult.GetNumberOfFaceSets() > 0)
            {
                TessellatedShapeBuilderOutcome outcome = buildResult.Outcome;
                if (outcome != TessellatedShapeBuilderOutcome.Nothing)
                {
                    IEnumerable<GeometryObject> geometry = buildResult.GetGeometricalObjects();
                    solidFirst = geometry.First() as Solid;
                    pickedFaceFirst = solidFirst.Faces.get_Item(0);
                }
            }

            // The right search face is built the same way, from the right side's corners.
            Face pickedFaceSecond = null;
            TessellatedShapeBuilder builderSecond = new TessellatedShapeBuilder();
            TessellatedFace aTessellatedFaceSecond =
                   new TessellatedFace(
                       new List<XYZ>() { res.RightSide.FromCenterNegateToRunningPointProjected,res.RightSide.PointForSearchingFromCenterProjectedNegate,
                            res.RightSide.PointForSearchingFromCenterProjected,res.RightSide.FromCenterToStartingPointProjected
                   }, ElementId.InvalidElementId);

            builderSecond.OpenConnectedFaceSet(true);
            builderSecond.AddFace(aTessellatedFaceSecond);
            builderSecond.CloseConnectedFaceSet();

            builderSecond.Target = TessellatedShapeBuilderTarget.Solid; // we want solid shape
            builderSecond.Fallback = TessellatedShapeBuilderFallback.Abort; // we want to abort if something wrong
            builderSecond.Build(); // go build shape, do not forget

            TessellatedShapeBuilderResult buildResultSecond = builderSecond.GetBuildResult();
            Solid solidSecond = null;
            if (buildResultSecond.GetNumberOfFaceSets() > 0)
            {
                TessellatedShapeBuilderOutcome outcome = buildResultSecond.Outcome;
                if (outcome != TessellatedShapeBuilderOutcome.Nothing)
                {
                    IEnumerable<GeometryObject> geometry = buildResultSecond.GetGeometricalObjects();
                    solidSecond = geometry.First() as Solid;
                    pickedFaceSecond = solidSecond.Faces.get_Item(0);
                }
            }

            // As in the manual method, both search faces must exist before either side's edge
            // point is searched.
            if (pickedFaceFirst != null && pickedFaceSecond != null)
            {
                IntersectionResultArray intersectionResultArrayFirst = null;
                // Intersect returns how the face and the picked edge relate, and fills the array
                // with the crossing points.
                SetComparisonResult setComparisonResultFirst = pickedFaceFirst.Intersect(dataFromSelection.PickedEdge, out intersectionResultArrayFirst);
                if (setComparisonResultFirst != SetComparisonResult.Disjoint)
                {
                    if (intersectionResultArrayFirst.Size > 0)
                    {
                        // The first intersection becomes the left SideFlareOnEdge; any further
                        // crossings are ignored.
                        IntersectionResult insertPoint = intersectionResultArrayFirst[0];
                        res.LeftSide.SideFlareOnEdge = insertPoint.XYZPoint;
                    }
                }

                IntersectionResultArray intersectionResultArraySecond = null;
                SetComparisonResult setComparisonResultSecond = pickedFaceSecond.Intersect(dataFromSelection.PickedEdge, out intersectionResultArraySecond);
                if (setComparisonResultSecond != SetComparisonResult.Disjoint)
                {
                    if (intersectionResultArraySecond.Size > 0)
                    {
                        IntersectionResult insertPoint = intersectionResultArraySecond[0];
                        res.RightSide.SideFlareOnEdge = insertPoint.XYZPoint;
                    }
                }
            }

            #endregion
        }

        #endregion

        /// <summary>
        /// Creating model points from selection
        /// </summary>
        /// <param name="dataFromSelection">Data from selection</param>
        /// <returns>Ramp model points</returns>
        public static RampPoints InitializeRampPointsManual(DataFromSelection dataFromSelection)
        {
            // The manual layout takes both top starting points from Points[0] and Points[1], and
            // the running points from Points[3] for the left side and Points[2] for the right, so
            // the selection must hold at least four points. StartingPointBot is left unset for
            // SearchingStartPointsForRamp to fill.
            RampPoints res = null;

            res = new RampPoints()
            {
                LeftSide = new OneSidePoints()
                {
                    StartingPointTop = dataFromSelection.Points[0],
                    ParameterOnEdge = dataFromSelection.FirstParameter,
                    RampRunning = dataFromSelection.Points[3],
                    RampRunningTangent = dataFromSelection.FirstRampRunningTangent,
                    RampRunningVector = dataFromSelection.FirstRampRunningVector
                },
                RightSide = new OneSidePoints()
                {
                    StartingPointTop = dataFromSelection.Points[1],
                    ParameterOnEdge = dataFromSelection.SecondParameter,
                    RampRunning = dataFromSelection.Points[2],
                    RampRunningTangent = dataFromSelection.SecondRampRunningTangent,
                    RampRunningVector = dataFromSelection.SecondRampRunningVector
                },
                IsLeftFirst = dataFromSelection.IsFirstLeft,
            };

            return res;
        }

        /// <summary>
        /// Creating model points from selection
        /// </summary>
        /// <param name="dataFromSelection">Data from selection</param>
        /// <param name="isRectangularNormals">Use the edge and center vectors for both sides</param>
        /// <returns>Ramp model points</returns>
        public static RampPoints InitializeRampPoints(DataFromSelection dataFromSelection, bool isRectangularNormals)
        {
            // Only Points[0] and Points[1] are read; RampRunning stays unset until
            // SearchingOtherPointsForRamp derives it from the slope.
            RampPoints res = null;

            res = new RampPoints()
            {
                LeftSide = new OneSidePoints()
                {
                    StartingPointTop = dataFromSelection.Points[0],
                    ParameterOnEdge = dataFromSelection.FirstParameter,
                    RampRunningTangent = dataFromSelection.FirstRampRunningTangent,
                    RampRunningVector = dataFromSelection.FirstRampRunningVector
                },
                RightSide = new OneSidePoints()
                {
                    StartingPointTop = dataFromSelection.Points[1],
                    ParameterOnEdge = dataFromSelection.SecondParameter,
                    RampRunningTangent = dataFromSelection.SecondRampRunningTangent,
                    RampRunningVector = dataFromSelection.SecondRampRunningVector
                },
                IsLeftFirst = dataFromSelection.IsFirstLeft,
            };

            // With rectangular normals, the per-side directions are replaced by the shared
            // ToCenterVector and EdgeVector, so both running lines are parallel, and so are both
            // tangents.
            if (isRectangularNormals)
            {
                res.LeftSide.RampRunningVector = dataFromSelection.ToCenterVector;
                res.RightSide.RampRunningVector = dataFromSelection.ToCenterVector;
                res.LeftSide.RampRunningTangent = dataFromSelection.EdgeVector;
                res.RightSide.RampRunningTangent = dataFromSelection.EdgeVector;
            }

            return res;
        }

        public static void SearchingStartPointsForRamp(Autodesk.Revit.UI.UIApplication uiapp, RampPoints rampPoints, bool isTargetSpesified, double rampHeight, double offsetFromTarget,  DataFromSelection dataFromSelection)
        {
            Document doc = uiapp.ActiveUIDocument.Document;

            #region Searching for elevetion
            // StartingPointBot is set one of two ways. With a target element, each bottom point is
            // dropped onto the target's top surface plus offsetFromTarget. Without one, it is the
            // top point shifted vertically by rampHeight.
            if (isTargetSpesified)
            {
                //get max and min of the two elements
                int hostID = int.Parse(dataFromSelection.PickedHostElement);
                Element hostEle = doc.GetElement(new ElementId(hostID));
                int targetID = int.Parse(dataFromSelection.PickedTargetElement);
                Element targetEle = doc.GetElement(new ElementId(targetID));
                BoundingBoxXYZ targetBB = targetEle.get_BoundingBox(null);
                BoundingBoxXYZ hostBB = hostEle.get_BoundingBox(null);
                // The host and target boxes are merged into one box that covers both elements.
                double MaxZ = Math.Max(targetBB.Max.Z, hostBB.Max.Z);
                double MinZ = Math.Min(targetBB.Min.Z, hostBB.Min.Z);

                double MaxX = Math.Max(targetBB.Max.X, hostBB.Max.X);
                double MinX = Math.Min(targetBB.Min.X, hostBB.Min.X);
                double MaxY = Math.Max(targetBB.Max.Y, hostBB.Max.Y);
                double MinY = Math.Min(targetBB.Min.Y, hostBB.Min.Y);
                XYZ pointMin = new XYZ(MinX, MinY, MinZ);
                XYZ pointMax = new XYZ(MaxX, MaxY, MaxZ);


                // The box's vertical extent later lengthens the vertical probe lines beyond the
                // box, and its diagonal sets how far each probe reaches sideways. A 10 × 6 × 2 box
                // gives a height of 2 and a diagonal of about 11.83.
                double heightOfLine = Math.Abs(MaxZ - MinZ);
                double diffBetweenpointMaxAndpointMin = pointMin.DistanceTo(pointMax);

                // A vertical segment from MinZ to MaxZ at LeftSide.StartingPointTop is swept
                // backwards, against RampRunningVector, by the diagonal. The four points form a
                // vertical rectangle that spans the merged box behind the top point whenever that
                // point lies inside the box.
                XYZ lineTopMaxRightPoint = new XYZ(rampPoints.LeftSide.StartingPointTop.X, rampPoints.LeftSide.StartingPointTop.Y, MaxZ);
                XYZ lineBottMaxRightPoint = new XYZ(rampPoints.LeftSide.StartingPointTop.X, rampPoints.LeftSide.StartingPointTop.Y, MinZ);
                XYZ MaxRightPoint = lineTopMaxRightPoint + rampPoints.LeftSide.RampRunningVector.Negate() * diffBetweenpointMaxAndpointMin;
                XYZ MinRightPoint = lineBottMaxRightPoint + rampPoints.LeftSide.RampRunningVector.Negate() * diffBetweenpointMaxAndpointMin;


                // The same rectangle is built behind RightSide.StartingPointTop.
                XYZ lineTopMaxLeftPoint = new XYZ(rampPoints.RightSide.StartingPointTop.X, rampPoints.RightSide.StartingPointTop.Y, MaxZ);
                XYZ lineBottMaxLeftPoint = new XYZ(rampPoints.RightSide.StartingPointTop.X, rampPoints.RightSide.StartingPointTop.Y, MinZ);
                XYZ MaxLeftPoint = lineTopMaxLeftPoint + rampPoints.RightSide.RampRunningVector.Negate() * diffBetweenpointMaxAndpointMin;
                XYZ MinLeftPoint = lineBottMaxLeftPoint + rampPoints.RightSide.RampRunningVector.Negate() * diffBetweenpointMaxAndpointMin;

                TessellatedShapeBuilderResult buildResultLeftSide = null;
                // The builder is disposed at the end of the using block; only its result is kept.
                using (TessellatedShapeBuilder builder = new TessellatedShapeBuilder())
                {
                    TessellatedFace aTessellatedFace =
                            new TessellatedFace(
                                new List<XYZ>() { MinRightPoint, MaxRightPoint,
                                    lineTopMaxRightPoint,lineBottMaxRightPoint
                                }, ElementId.InvalidElementId);

                    builder.OpenConnectedFaceSet(true);
                    builder.AddFace(aTessellatedFace);
                    builder.CloseConnectedFaceSet();

                    builder.Target = TessellatedShapeBuilderTarget.Solid; // we want solid shape
                    builder.Fallback = TessellatedShapeBuilderFallback.Abort; // we want to abort if something wrong
                    builder.Build(); // go build shape, do not forget

                    buildResultLeftSide = builder.GetBuildResult();
                }

                Solid solidLeftSide = null;
                // solidLeftSide stays null when the build gives no face set or an outcome of
                // Nothing; the boolean step below then yields null too.
                if (buildResultLeftSide.GetNumberOfFaceSets() > 0)
                {
                    TessellatedShapeBuilderOutcome outcome = buildResultLeftSide.Outcome;
                    if (outcome != TessellatedShapeBuilderOutcome.Nothing)
                    {
                        IEnumerable<GeometryObject> geometry = buildResultLeftSide.GetGeometricalObjects();
                        solidLeftSide = geometry.First() as Solid;
                    }
                }

                TessellatedShapeBuilderResult buildResultRightSide = null;
                using (TessellatedShapeBuilder builder = new TessellatedShapeBuilder())
                {
                    TessellatedFace aTessellatedFace =
                            new TessellatedFace(
                                new List<XYZ>() { MinLeftPoint,MaxLeftPoint,
                                    lineTopMaxLeftPoint,lineBottMaxLeftPoint
                                }, ElementId.InvalidElementId);

                    builder.OpenConnectedFaceSet(true);
                    builder.AddFace(aTessellatedFace);
                    builder.CloseConnectedFaceSet();

                    builder.Target = TessellatedShapeBuilderTarget.Solid; // we want solid shape
                    builder.Fallback = TessellatedShapeBuilderFallback.Abort; // we want to abort if something wrong
                    builder.Build(); // go build shape, do not forget

                    buildResultRightSide = builder.GetBuildResult();
                }

                Solid solidRightSide = null;
                if (buildResultRightSide.GetNumberOfFaceSets() > 0)
                {
                    TessellatedShapeBuilderOutcome outcome = buildResultRightSide.Outcome;
                    if (outcome != TessellatedShapeBuilderOutcome.Nothing)
                    {
                        IEnumerable<GeometryObject> geometry = buildResultRightSide.GetGeometricalObjects();
                        solidRightSide = geometry.First() as Solid;
                    }
                }
                //intersect the side bodies with the target
                Solid partForSearchingLeft = solidLeftSide != null ? BooleanOperationsUtils.ExecuteBooleanOperation(solidLeftSide, dataFromSelection.PickedTargetSolid, BooleanOperationsType.Intersect) : null;
                // Each probe is intersected with the picked target solid, which leaves the part of
                // the probe lying inside the target.
                Solid partForSearchingRight = solidRightSide != null ? BooleanOperationsUtils.ExecuteBooleanOperation(solidRightSide, dataFromSelection.PickedTargetSolid, BooleanOperationsType.Intersect) : null;

                // A missing probe or a zero surface area means the probe missed the target. In
                // that case StartingPointBot stays unset, and AddPointsToElement reports the
                // starting-point error.
                if (partForSearchingLeft != null && partForSearchingRight != null && partForSearchingLeft.SurfaceArea > 0 && partForSearchingRight.SurfaceArea > 0)
                {
                    // Both point lists must be non-empty before the ordering below, because First
                    // throws on an empty sequence.
                    List<XYZ> allPointsFromSolidLeft = SolidBL.GetAllPointsFromSolid(partForSearchingLeft);
                    List<XYZ> allPointsFromSolidRight = SolidBL.GetAllPointsFromSolid(partForSearchingRight);
                    if (allPointsFromSolidLeft.IsNotEmpty<XYZ>() && allPointsFromSolidRight.IsNotEmpty<XYZ>())
                    {
                        // The points are flattened to plan (X,Y), and the one closest in plan to
                        // the top point is chosen. With a top point at (0,0) and candidates (1,0)
                        // and (3,4), the distances 1 and 5 pick (1,0).
                        List<UV> uvsFromSolidLeft = allPointsFromSolidLeft.Select(p => new UV(p.X, p.Y)).ToList<UV>();
                        UV topLeft = new UV(rampPoints.LeftSide.StartingPointTop.X, rampPoints.LeftSide.StartingPointTop.Y);
                        UV sameRandomUVToOrder = uvsFromSolidLeft.OrderBy<UV, double>(p => p.DistanceTo(topLeft)).First<UV>();

                        List<UV> uvsFromSolidRight = allPointsFromSolidRight.Select(p => new UV(p.X, p.Y)).ToList<UV>();
                        UV topRight = new UV(rampPoints.RightSide.StartingPointTop.X, rampPoints.RightSide.StartingPointTop.Y);
                        UV sameRandomUVToOrder2 = uvsFromSolidRight.OrderBy<UV, double>(p => p.DistanceTo(topRight)).First<UV>();

                        // A vertical line through that plan point runs from heightOfLine above
                        // MaxZ to heightOfLine below MinZ, so it spans more than the merged box's
                        // height. MinZ 0 and MaxZ 2 give a line from Z 4 down to Z −2.
                        Curve topMaxToMinTargeLeft = Line.CreateBound(new XYZ(sameRandomUVToOrder.U, sameRandomUVToOrder.V, MaxZ + heightOfLine), new XYZ(sameRandomUVToOrder.U, sameRandomUVToOrder.V, MinZ - heightOfLine));             
                        Curve topMaxToMinTargeRight = Line.CreateBound(new XYZ(sameRandomUVToOrder2.U, sameRandomUVToOrder2.V, MaxZ + heightOfLine), new XYZ(sameRandomUVToOrder2.U, sameRandomUVToOrder2.V, MinZ - heightOfLine));
                        SolidCurveIntersectionOptions intersectionOptions = new SolidCurveIntersectionOptions();
                        // CurveSegmentsInside returns the pieces of the line that lie inside the
                        // target solid.
                        intersectionOptions.ResultType = SolidCurveIntersectionMode.CurveSegmentsInside;

                        SolidCurveIntersection intersectionLeft = dataFromSelection.PickedTargetSolid.IntersectWithCurve(topMaxToMinTargeLeft, intersectionOptions);
                        SolidCurveIntersection intersectionRight = dataFromSelection.PickedTargetSolid.IntersectWithCurve(topMaxToMinTargeRight, intersectionOptions);

                        // The points of every inside segment are gathered through the
                        // GetSplineBetweenPointsWithoutStraightLine extension.
                        List<XYZ> pointsIntersectionLeft = intersectionLeft.SelectMany<Curve, XYZ>(p => p.GetSplineBetweenPointsWithoutStraightLine()).ToList<XYZ>();
                        List<XYZ> pointsIntersectionRightt = intersectionRight.SelectMany<Curve, XYZ>(p => p.GetSplineBetweenPointsWithoutStraightLine()).ToList<XYZ>();                                

                        // The highest Z among them is taken as the target's top at that plan
                        // point. If the line misses the target, the list is empty and First
                        // throws.
                        double desiElevationLeft = pointsIntersectionLeft.OrderByDescending<XYZ, double>(p => p.Z).First<XYZ>().Z;
                        double desiElevationRight = pointsIntersectionRightt.OrderByDescending<XYZ, double>(p => p.Z).First<XYZ>().Z;
                        // StartingPointBot keeps the top point's X and Y, and sits
                        // offsetFromTarget above the target surface found there.
                        rampPoints.LeftSide.StartingPointBot = new XYZ(rampPoints.LeftSide.StartingPointTop.X, rampPoints.LeftSide.StartingPointTop.Y, desiElevationLeft + offsetFromTarget);
                        rampPoints.RightSide.StartingPointBot = new XYZ(rampPoints.RightSide.StartingPointTop.X, rampPoints.RightSide.StartingPointTop.Y, desiElevationRight + offsetFromTarget);
                    }
                }
            }
            else
            {
                // Without a target, StartingPointBot is StartingPointTop shifted by rampHeight
                // along Z: Z 10 with rampHeight −0.5 gives 9.5, so the sign of rampHeight decides
                // the direction.
                rampPoints.LeftSide.StartingPointBot = new XYZ(rampPoints.LeftSide.StartingPointTop.X, rampPoints.LeftSide.StartingPointTop.Y, rampPoints.LeftSide.StartingPointTop.Z + rampHeight);
                rampPoints.RightSide.StartingPointBot = new XYZ(rampPoints.RightSide.StartingPointTop.X, rampPoints.RightSide.StartingPointTop.Y, rampPoints.RightSide.StartingPointTop.Z + rampHeight);
            }
            #endregion

        }

        /// <summary>
        /// Applies the ramp to the host slab and returns whether the whole group committed. Inside
        /// one TransactionGroup it extends the points to the sketch boundary and prepares the slab
        /// edge, using portal interpolation for a straight edge and SolidBL otherwise. It then
        /// deletes interior vertices under the ramp and draws the six points and five split lines
        /// in their own transaction. Only when that commits does it refresh the highlighted loop,
        /// optionally place the description family and paint faces; otherwise errorMessage collects
        /// the reasons and the group is rolled back.
        /// </summary>
        public static bool AddPointsToElement(UIApplication uiapp, DataFromSelection dataFromSelection, RampPoints rampPoints, bool isFamilyNeeded, ElementId materialId, out string errorMessage)
        {
            bool isGroupCommitted = false;
            errorMessage = string.Empty;
            // goodCheck decides at the end whether the group is assimilated or rolled back; it
            // becomes true only when the point-drawing transaction reports Committed.
            bool goodCheck = false;
            Autodesk.Revit.DB.Document activeDoc = uiapp.ActiveUIDocument.Document;
            // get the whole transaction 
            TransactionGroup transGroup = new TransactionGroup(activeDoc);       
            try
            {
                // Starting the group first means that every nested transaction below, including
                // those in helper methods, is undone together if the group is rolled back.
                transGroup.Start(ApplicationSettings.CurbRampTransactionName);

                // Both storage objects are created with true here and created again with false
                // after the edits, bracketing everything the group changes.
                ObjectOutlineStorageForUpdater ooStorage = new ObjectOutlineStorageForUpdater(uiapp.ActiveUIDocument.Document, true);
                IsogypsumUpdateSlabStorageForUpdater IUSStorage = new IsogypsumUpdateSlabStorageForUpdater(uiapp.ActiveUIDocument.Document, true);

                SlabShapeEditor editor = null;

                // This first editor is fetched with true; later fetches with false replace it
                // before any point is drawn.
                editor = SolidBL.GetSlabShapeEditorFromPickedElement(activeDoc, dataFromSelection.PickedHostElement, true);
                // A true result from SolidBL.InterpolateEdgeOfRamp sends control to the "Unable to
                // cut edge" error instead of drawing.
                bool flagGenerateInterpolation = false;
                // All six key points must be set; otherwise nothing is drawn, and the else branch
                // lists which groups are missing.
                if (rampPoints.LeftSide.StartingPointBot != null && rampPoints.RightSide.StartingPointBot != null && rampPoints.LeftSide.RampRunning != null && rampPoints.RightSide.RampRunning != null &&
                    rampPoints.LeftSide.SideFlareOnEdge != null && rampPoints.RightSide.SideFlareOnEdge != null)
                {
                    // The host's sketch profile is flattened into one curve list, which bounds
                    // ExtendToBoundary and is also passed to the interpolation of curved edges.
                    Sketch sketch = RevitDBUtils.GetSketchFromHostObject(activeDoc, dataFromSelection.PickedHostElement);
                    Autodesk.Revit.DB.CurveArrArray outlines = sketch.Profile;
                    List<Autodesk.Revit.DB.Curve> outlineCollect = outlines.Cast<Autodesk.Revit.DB.CurveArray>().SelectMany<Autodesk.Revit.DB.CurveArray, Autodesk.Revit.DB.Curve>(p => p.GetCurves()).ToList<Autodesk.Revit.DB.Curve>();
                    rampPoints.ExtendToBoundary(outlineCollect);
                    // The curves of the highlighted loop between the two SideFlareOnEdge points
                    // mark the stretch of edge that the ramp cuts.
                    List<Curve> intersectPointsForSearchingPoints = dataFromSelection.HighlightedLoop.GetSplineBetweenPoints(rampPoints.LeftSide.SideFlareOnEdge, rampPoints.RightSide.SideFlareOnEdge);
                    List<Solid> solidForSearchingPointsToDelete = null;
                    // Must run before GetSolidForSearchingPointsToDelete, which reads rampPoints
                    // after this call.
                    rampPoints.TemporaryReplacingRealPointsWithSketchPoints();
                    solidForSearchingPointsToDelete = SolidBL.GetSolidForSearchingPointsToDelete(uiapp, dataFromSelection, rampPoints, intersectPointsForSearchingPoints);
                    // A straight stretch of edge is handled by InterpolateEdgeOfRampPortal, and
                    // any other shape by SolidBL.InterpolateEdgeOfRamp.
                    bool isStraightEdge = CurvesBL.IsItStraightEdge(uiapp.Application, intersectPointsForSearchingPoints);
                    if (isStraightEdge)
                    {
                        TempDataForInterpolation tempDataForInterpolation = new TempDataForInterpolation(rampPoints, dataFromSelection);//for portal we do not need acurate piont and do not need to interpoalte outer and inner points
                        // This branch never sets flagGenerateInterpolation, so a straight edge
                        // always goes on to draw the points.
                        InterpolateEdgeOfRampPortal(uiapp, dataFromSelection, tempDataForInterpolation);
                    }
                    else
                    {
                        flagGenerateInterpolation = SolidBL.InterpolateEdgeOfRamp(uiapp, dataFromSelection, solidForSearchingPointsToDelete, intersectPointsForSearchingPoints, outlineCollect, rampPoints.LeftSide.RunningLength);
                    }
                    if (!flagGenerateInterpolation)
                    {
                        // Fetched again with false after the interpolation step has changed the
                        // slab.
                        editor = SolidBL.GetSlabShapeEditorFromPickedElement(activeDoc, dataFromSelection.PickedHostElement, false);

                        //update real points and delete sketch
                        #region ForAllCases
                        //searching points inside the ramp and delete them
                        SearchInterpolateAndDeleteStartingPointIntersectingWithCurrentHost(uiapp, dataFromSelection, rampPoints, intersectPointsForSearchingPoints, solidForSearchingPointsToDelete);

                        //because we modify elements with slab editor class we need to create new object
                        IsogypsumUpdateSlabStorageForUpdater updater = new IsogypsumUpdateSlabStorageForUpdater(uiapp.ActiveUIDocument.Document, false);

                        // This transaction holds the point and split-line drawing, and its status
                        // alone decides goodCheck.
                        Autodesk.Revit.DB.Transaction trans = new Autodesk.Revit.DB.Transaction(activeDoc);
                        try
                        {
                            trans.Start("Set Interpolate points");
                            // Fetched again inside the open transaction, after the vertex deletion
                            // above has changed the slab.
                            editor = SolidBL.GetSlabShapeEditorFromPickedElement(activeDoc, dataFromSelection.PickedHostElement, false);
                            //create points
                            SlabShapeVertex point7 = editor.DrawPoint(rampPoints.LeftSide.SideFlareOnEdge);
                            // point1 and point2 are the left and right StartingPointBot, point3
                            // and point4 the left and right RampRunning, and point7 and point8 the
                            // left and right SideFlareOnEdge. A null vertex counts as a point that
                            // could not be drawn.
                            SlabShapeVertex point1 = editor.DrawPoint(rampPoints.LeftSide.StartingPointBot);
                            SlabShapeVertex point3 = editor.DrawPoint(rampPoints.LeftSide.RampRunning);                           
                            SlabShapeVertex point8 = editor.DrawPoint(rampPoints.RightSide.SideFlareOnEdge);
                            SlabShapeVertex point2 = editor.DrawPoint(rampPoints.RightSide.StartingPointBot);
                            SlabShapeVertex point4 = editor.DrawPoint(rampPoints.RightSide.RampRunning);

                            if (editor.IsEnabled)
                            {
                                if (point1 != null && point2 != null && point3 != null && point4 != null && point7 != null && point8 != null)
                                {
                                    // Five split lines: each running line (3–1 and 4–2), the top
                                    // line between the two running points (4–3), and the two flare
                                    // edges from the running points out to the edge points (8–4
                                    // and 3–7).
                                    editor.DrawSplitLine(point3, point1);
                                    editor.DrawSplitLine(point4, point2);                                   
                                    editor.DrawSplitLine(point4, point3);                                   
                                    editor.DrawSplitLine(point8, point4);                                    
                                    editor.DrawSplitLine(point3, point7);

                                    // An exception from Commit is swallowed. The status check
                                    // below then leaves goodCheck false, because the transaction
                                    // did not reach Committed.
                                    try
                                    {
                                        trans.Commit();
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                else
                                {
                                    // Messages accumulate, separated by a blank line, one for each
                                    // pair of points that failed.
                                    if (point1 == null || point2 == null)
                                    {
                                        errorMessage = "Can't create points for flares (the Z values are not corrected for Flare)." + Localizer.Translate("ContactSupport");
                                    }
                                    if (point3 == null || point4 == null)
                                    {
                                        if (errorMessage != string.Empty)
                                        {
                                            errorMessage = errorMessage + System.Environment.NewLine + System.Environment.NewLine;
                                        }
                                        errorMessage = errorMessage + "Can't create points for Ramp Running (the Z values are not corrected for Ramp Running)." + Localizer.Translate("PleaseEnsureThatTemp");
                                    }
                                    if (point7 == null || point8 == null)
                                    {
                                        if (errorMessage != string.Empty)
                                        {
                                            errorMessage = errorMessage + System.Environment.NewLine + System.Environment.NewLine;
                                        }
                                        errorMessage = errorMessage + "Can't create points for Ramp Edge (the values 7-8 are not correct)." + Localizer.Translate("ContactSupport");
                                    }
                                    // The transaction is rolled back with its failures cleared, so
                                    // no failure messages from the partial drawing stay pending.
                                    FailureHandlingOptions failOpt = trans.GetFailureHandlingOptions();
                                    failOpt = failOpt.SetClearAfterRollback(true);
                                    trans.RollBack(failOpt);
                                }
                            }
                            else
                            {
                                // A disabled editor means the slab shape cannot be edited; nothing
                                // is drawn and the transaction is rolled back.
                                errorMessage = "Outlines can't be changed." + Localizer.Translate("ContactSupport");
                                FailureHandlingOptions failOpt = trans.GetFailureHandlingOptions();
                                failOpt = failOpt.SetClearAfterRollback(true);
                                trans.RollBack(failOpt);
                            }

                            // goodCheck is true only if the commit above succeeded.
                            goodCheck = trans.GetStatus() == Autodesk.Revit.DB.TransactionStatus.Committed;
                        }
                        finally
                        {
                            trans.Dispose();
                        }
                        #endregion
                    }
                    else
                    {
                        // The curved-edge interpolation reported failure, so the points are not
                        // drawn and the group is rolled back below.
                        errorMessage = "Unable to cut edge with curb ramp." + Localizer.Translate("ContactSupport");
                        goodCheck = false;
                    }
                }
                else
                {
                    // Each missing pair adds its own message, joined by blank lines, so several
                    // causes can be reported at once.
                    if (rampPoints.LeftSide.StartingPointBot == null || rampPoints.RightSide.StartingPointBot == null)
                    {
                        errorMessage = "The Z values for the starting points are not correct." + Localizer.Translate("ContactSupport");
                    }
                    if (rampPoints.LeftSide.RampRunning == null || rampPoints.RightSide.RampRunning == null)
                    {
                        if (errorMessage != string.Empty)
                        {
                            errorMessage = errorMessage + System.Environment.NewLine + System.Environment.NewLine;
                        }
                        errorMessage = errorMessage + "The Z values for the ramp running points are not correct." + Localizer.Translate("PleaseEnsureThatTemp");
                    }
                    if (rampPoints.LeftSide.SideFlareOnEdge == null || rampPoints.RightSide.SideFlareOnEdge == null)
                    {
                        if (errorMessage != string.Empty)
                        {
                            errorMessage = errorMessage + System.Environment.NewLine + System.Environment.NewLine;
                        }
                        errorMessage = errorMessage + "The values for the edge points are not correct." + Localizer.Translate("ContactSupport");
                    }
                    goodCheck = false;
                }
                // Follow-up work runs only after a committed drawing. The highlighted loop is
                // refreshed from the new geometry, and the family and paint steps run only when
                // that loop is still present.
                if (goodCheck)
                {
                    dataFromSelection.UpdateHighlightedLoopWithNewGeometry(activeDoc, rampPoints.LeftSide.SideFlareOnEdge);
                    if (dataFromSelection.HighlightedLoop != null)
                    {
                        if (isFamilyNeeded)
                            CreateRampDescriptionAdaptiveFamily(activeDoc, rampPoints);
                        // The material is applied only when an id was given and it differs from
                        // InvalidElementId; the ids are compared by their string form.
                        if (materialId != null && materialId.ToString() != ElementId.InvalidElementId.ToString())
                        {
                            // The faces to paint come from SolidBL for the current ramp points and
                            // are painted on the host element.
                            List<Face> allFaces = SolidBL.GetFacesFromSolidForCurrentRampPoints(activeDoc, dataFromSelection, rampPoints);
                            SolidBL.PaintFacesWithMaterial(activeDoc, dataFromSelection.PickedHostElement, allFaces, materialId);
                        }
                    }

                    // View-model data is stored only after a successful run.
                    ApplicationSettings.CurbRampViewModel.StorageData();
                }

                // Created again with false after the edits, matching the instances created with
                // true at the start of the group.
                ooStorage = new ObjectOutlineStorageForUpdater(uiapp.ActiveUIDocument.Document, false);
                IUSStorage = new IsogypsumUpdateSlabStorageForUpdater(uiapp.ActiveUIDocument.Document, false);
                // Assimilate merges all inner transactions into a single undo step. RollBack
                // undoes every inner change, including changes already committed by the helper
                // methods.
                if (goodCheck)
                    transGroup.Assimilate();
                else transGroup.RollBack();

                // The result is the group's final status, so a rolled-back group returns false
                // even when errorMessage is empty.
                isGroupCommitted = transGroup.GetStatus() == Autodesk.Revit.DB.TransactionStatus.Committed;
            }
            finally
            {
                // Dispose runs even when an exception leaves the group open.
                transGroup.Dispose();
            }
            return isGroupCommitted;
        }

        /// <summary>
        /// Places one "Curb Ramp Description" adaptive family instance on the six ramp points, then
        /// removes older instances of the same family that overlap it. The family is looked up in
        /// the document by name plus ApplicationSettings.FileVersion. If it is absent, it is loaded
        /// from the SupForms folder beside the add-in assembly. If it can be neither found nor
        /// loaded, the transaction is rolled back and nothing changes.
        /// </summary>
        private static void CreateRampDescriptionAdaptiveFamily(Document doc, RampPoints rampPoints)
        {
            bool perfectCheck = false;
            FamilyInstance adaptiveFamilyInstance = null;
            Transaction transTest = new Transaction(doc);
            try
            {
                transTest.Start("SetProgramParams");

                Autodesk.Revit.DB.Family family = null;
                // The family name must equal "Curb Ramp Description" followed by the file version;
                // the first match is used.
                List<Autodesk.Revit.DB.Family> families = new FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.Family)).Where(p => (p.Name == "Curb Ramp Description" + ApplicationSettings.FileVersion)).Cast<Autodesk.Revit.DB.Family>().ToList<Autodesk.Revit.DB.Family>();
                if (families.IsNotEmpty<Autodesk.Revit.DB.Family>())
                {
                    family = families.First();
                }

                if (family == null)
                {
                    // The .rfa path is built relative to the folder of the executing assembly.
                    string path = Assembly.GetExecutingAssembly().Location;
                    string directory = Path.GetDirectoryName(path);
                    string pathOfFamily = Path.Combine(directory, ("SupForms\\Curb Ramp Description" + ApplicationSettings.FileVersion + ".rfa"));
                    if (System.IO.File.Exists(pathOfFamily))
                    {
                        // A load exception is swallowed; family then stays null and the
                        // transaction is rolled back below.
                        try
                        {
                            doc.LoadFamily(pathOfFamily, out family);
                        }
                        catch (Exception)
                        {

                        }
                    }
                }

                if (family != null)
                {
                    // The instance uses the family's first symbol.
                    FamilySymbol symbol = doc.GetElement(family.GetFamilySymbolIds().First()) as FamilySymbol;
                    adaptiveFamilyInstance = AdaptiveComponentInstanceUtils.CreateAdaptiveComponentInstance(doc, symbol);
                    IList<ElementId> refIDs = new List<ElementId>();
                    // The instance's placement points are fetched so that each can be moved by
                    // name.
                    refIDs = AdaptiveComponentInstanceUtils.GetInstancePointElementRefIds(adaptiveFamilyInstance);
                    foreach (ElementId id in refIDs)
                    {
                        Element element = doc.GetElement(id);
                        if (element != null)
                        {
                            ReferencePoint refPoint = element as ReferencePoint;
                            if (refPoint != null)
                            {
                                // Names ending in 7 take the right side's points and names ending
                                // in 8 the left side's: e takes RampRunning, s takes
                                // StartingPointBot and r takes SideFlareOnEdge. Points with other
                                // names keep their positions.
                                if (refPoint.Name == "e7")
                                {
                                    refPoint.Position = rampPoints.RightSide.RampRunning;
                                }
                                else if (refPoint.Name == "s7")
                                {
                                    refPoint.Position = rampPoints.RightSide.StartingPointBot;
                                }
                                else if (refPoint.Name == "r7")
                                {
                                    refPoint.Position = rampPoints.RightSide.SideFlareOnEdge;
                                }
                                else if (refPoint.Name == "e8")
                                {
                                    refPoint.Position = rampPoints.LeftSide.RampRunning;
                                }
                                else if (refPoint.Name == "s8")
                                {
                                    refPoint.Position = rampPoints.LeftSide.StartingPointBot;
                                }
                                else if (refPoint.Name == "r8")
                                {
                                    refPoint.Position = rampPoints.LeftSide.SideFlareOnEdge;
                                }
                            }
                        }
                    }



                    transTest.Commit();
                }
                else transTest.RollBack();
                // perfectCheck gates the cleanup, so older instances are removed only after the
                // new one has been committed.
                perfectCheck = transTest.GetStatus() == Autodesk.Revit.DB.TransactionStatus.Committed;
            }
            finally
            {
                transTest.Dispose();
            }
            if (perfectCheck)
            {
                // Every other instance of the same family, matched by name, is a candidate; the
                // new instance is excluded by id.
                List<FamilyInstance> familyInstances = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Where(p => p.Id != adaptiveFamilyInstance.Id).Cast<FamilyInstance>()
                    .Where(p => p.Symbol.Family.Name == "Curb Ramp Description" + ApplicationSettings.FileVersion).ToList<FamilyInstance>();
                if (familyInstances.IsNotEmpty<FamilyInstance>())
                {
                    List<ElementId> idsToDelete = new List<ElementId>();
                    foreach (var item in familyInstances)
                    {
                        // Only instances that CurvesBL.CheckIfAdaptiveFamiliesOverlap reports as
                        // overlapping the new one are queued for deletion.
                        if (CurvesBL.CheckIfAdaptiveFamiliesOverlap(item, adaptiveFamilyInstance))
                        {
                            idsToDelete.Add(item.Id);
                        }
                    }
                    

                    // Deletion runs in its own transaction, inside the caller's transaction group.
                    Transaction trans = new Transaction(doc);
                    try
                    {
                        trans.Start("DeleteUnnecessaryFamilys");
                        doc.Delete(idsToDelete);
                        trans.Commit();
                    }
                    finally
                    {
                        trans.Dispose();
                    }
                }               
            }
        }

        /// <summary>
        /// Sets the height of each edge and corner vertex of the slab that lies on the picked edge
        /// and inside a flare-to-running interval. For such a vertex, the edge parameter of its
        /// projection gives a fraction of the way from the flare point to the running point. Z is
        /// interpolated linearly between their positions, and the vertex is offset by that Z minus
        /// the host elevation. An interval may wrap past the edge's end parameter back to its
        /// start.
        /// </summary>
        private static  void InterpolateEdgeOfRampPortal(UIApplication uiapp, DataFromSelection dataFromSelection, TempDataForInterpolation tempDataForInterpolation)
        {
            Document doc = uiapp.ActiveUIDocument.Document;
            // The editor is fetched once before the transaction and used for every vertex move
            // inside it.
            SlabShapeEditor editor = SolidBL.GetSlabShapeEditorFromPickedElement(doc, dataFromSelection.PickedHostElement, false);

            int idHost = int.Parse(dataFromSelection.PickedHostElement);
            Element host = doc.GetElement(new ElementId(idHost));

            // The edge's start and end parameters bound the wrap-around case below.
            double minParam = dataFromSelection.PickedEdge.GetEndParameter(0);
            double maxParam = dataFromSelection.PickedEdge.GetEndParameter(1);

            Transaction transaction = new Transaction(doc);
            try
            {
                // All vertex moves happen in one transaction, committed after the loop.
                transaction.Start("Search and Move Points from Sketch");
                SlabShapeVertexArray sArray = editor.SlabShapeVertices;
                foreach (SlabShapeVertex item in sArray)
                {
                    // Only edge and corner vertices are considered here.
                    if (item.VertexType == SlabShapeVertexType.Edge || item.VertexType == SlabShapeVertexType.Corner)
                    {
                        IntersectionResult result = dataFromSelection.PickedEdge.Project(item.Position);
                        // A vertex counts as lying on the edge only when its projection is closer
                        // than ShortCurveTolerance.
                        if (result.Distance < uiapp.Application.ShortCurveTolerance)
                        {
                            //we need only projected
                            double paramProjected = result.Parameter;
                            (TempPointForInterpolationData rampRunngingPoint, TempPointForInterpolationData flarePoint) = (null, null);
                            // The first interval that contains the parameter is used.
                            foreach (var (itemFlarePoint, itemRampRunningPoint) in tempDataForInterpolation.Intervals)
                            {
                                // When the running parameter is lower than the flare parameter,
                                // the interval wraps: it runs from the flare parameter up to
                                // maxParam, then on from minParam to the running parameter.
                                if (itemRampRunningPoint.ParameterOnEdge < itemFlarePoint.ParameterOnEdge)
                                {
                                    if ((paramProjected >= itemFlarePoint.ParameterOnEdge && paramProjected <= maxParam) || (paramProjected >= minParam
                                        && paramProjected <=itemRampRunningPoint.ParameterOnEdge))
                                    {
                                        flarePoint =itemFlarePoint;
                                        rampRunngingPoint = itemRampRunningPoint;
                                        break;
                                    }
                                }
                                else
                                {
                                    if (paramProjected >= itemFlarePoint.ParameterOnEdge && paramProjected <= itemRampRunningPoint.ParameterOnEdge)
                                    {
                                        flarePoint = itemFlarePoint;
                                        rampRunngingPoint = itemRampRunningPoint;
                                        break;
                                    }
                                }
                            }                 
                            if (rampRunngingPoint != null)
                            {
                                // 0.5 is the fallback fraction when none of the cases below
                                // matches.
                                double valueL = 0.5;
                                if (rampRunngingPoint.ParameterOnEdge < flarePoint.ParameterOnEdge)
                                {
                                    if (paramProjected >= flarePoint.ParameterOnEdge && paramProjected <= maxParam)
                                    {
                                        // Fraction along a wrapped interval. With minParam 0,
                                        // maxParam 10, the flare at 8 and the running point at 2,
                                        // the interval length is 2 + 2 = 4, and a vertex at 9
                                        // gives (9 − 8) / 4 = 0.25.
                                        valueL = (paramProjected - flarePoint.ParameterOnEdge) / ((maxParam - flarePoint.ParameterOnEdge) + rampRunngingPoint.ParameterOnEdge);
                                    }
                                    else if (paramProjected >= minParam && paramProjected <= rampRunngingPoint.ParameterOnEdge)
                                    {
                                        // Past the wrap point: the same example with a vertex at 1
                                        // gives (2 + 1) / 4 = 0.75.
                                        valueL = ((maxParam - flarePoint.ParameterOnEdge) + paramProjected) / ((maxParam - flarePoint.ParameterOnEdge) + rampRunngingPoint.ParameterOnEdge);
                                    }
                                }
                                else
                                {
                                    if (paramProjected >= flarePoint.ParameterOnEdge && paramProjected <= rampRunngingPoint.ParameterOnEdge)
                                    {
                                        // Plain interval: the flare at 2, the running point at 6
                                        // and a vertex at 3 give (3 − 2) / 4 = 0.25.
                                        valueL = (paramProjected - flarePoint.ParameterOnEdge) / (rampRunngingPoint.ParameterOnEdge - flarePoint.ParameterOnEdge);
                                    }
                                }
                                XYZ p1 = flarePoint.Position;
                                XYZ p2 = rampRunngingPoint.Position;

                                double zNeed = 0;
                                // Equal end heights need no interpolation; the vertex takes that
                                // height relative to the host elevation.
                                if (p1.Z == p2.Z)
                                {
                                    zNeed = p1.Z - dataFromSelection.HostObjectElevation;
                                }
                                else
                                {
                                    double z1 = p1.Z;
                                    double z2 = p2.Z;
                                    double allHeightDif = z2 - z1;
                                    // Linear interpolation: z1 10, z2 10.5 and a fraction of 0.25
                                    // give 10.125, which with a host elevation of 10 becomes an
                                    // offset of 0.125.
                                    double z = z1 + valueL * allHeightDif;
                                    double z_distMin1Right = z - dataFromSelection.HostObjectElevation;
                                    zNeed = z_distMin1Right;

                                }
                                // A zero offset leaves the vertex untouched.
                                if (zNeed != 0)
                                {
                                    editor.ModifySubElement(item, zNeed);
                                }
                            }
                        }

                    }
                }
                transaction.Commit();
            }
            finally
            {
                transaction.Dispose();
            }
        }
        /// <summary>
        /// Deletes each interior slab vertex that lies above or below one of the given solids. A
        /// vertical line through the vertex, spanning the host's box with a margin, is tested
        /// against every face of each solid, and the first hit deletes the vertex and moves on to
        /// the next one. Nothing happens when the solid list is null or empty.
        /// </summary>
        private static void SearchInterpolateAndDeleteStartingPointIntersectingWithCurrentHost(UIApplication uiapp, DataFromSelection dataFromSelection, RampPoints rampPoints, List<Curve> intersectPointsForSearchingPoints, List<Solid> solidForSearchingPointsToDelete)
        {
            Document doc = uiapp.ActiveUIDocument.Document;
            SlabShapeEditor editor = SolidBL.GetSlabShapeEditorFromPickedElement(doc, dataFromSelection.PickedHostElement, false);
            if (solidForSearchingPointsToDelete != null)
            {
                if (solidForSearchingPointsToDelete.IsNotEmpty<Solid>())
                {
                    int idHost = int.Parse(dataFromSelection.PickedHostElement);
                    Element host = doc.GetElement(new ElementId(idHost));
                    BoundingBoxXYZ hostBB = host.get_BoundingBox(null);
                    // The line reaches 10 beyond the host's box in both directions, so it crosses
                    // any face within the host's height range.
                    double minZ = hostBB.Min.Z - 10;
                    double maxZ = hostBB.Max.Z + 10;

                    SlabShapeVertexArray sArray = editor.SlabShapeVertices;
                    foreach (SlabShapeVertex item in sArray)
                    {
                        // Edge and corner vertices are left alone.
                        if (item.VertexType == SlabShapeVertexType.Interior)
                        {
                            foreach (Solid solid in solidForSearchingPointsToDelete)
                            {
                                bool flagToDeleteSketchPoint = false;
                                foreach (Face face in solid.Faces)
                                {
                                    XYZ newPoint = item.Position;
                                    // The line uses only the vertex's X and Y, so the vertex's own
                                    // height does not affect the test.
                                    Curve lineOne = Line.CreateBound(new XYZ(newPoint.X, newPoint.Y, maxZ), new XYZ(newPoint.X, newPoint.Y, minZ));

                                    IntersectionResultArray result = null;
                                    SetComparisonResult setComparisonResult = face.Intersect(lineOne, out result);
                                    // Only a real crossing counts: Disjoint and the three empty
                                    // results are excluded.
                                    if (setComparisonResult != SetComparisonResult.Disjoint && setComparisonResult != SetComparisonResult.LeftEmpty && setComparisonResult != SetComparisonResult.RightEmpty
                                        && setComparisonResult != SetComparisonResult.BothEmpty)
                                    {
                                        if ((result != null))
                                        {
                                            if (result.Size > 0)
                                            {
                                                try
                                                {
                                                    // The warning handler is attached only around the
                                                    // deletion. It is detached afterwards even when the
                                                    // deletion throws, because the removal comes after
                                                    // the catch.
                                                    uiapp.Application.FailuresProcessing += DeleteWarnings.DeleteSketchWarning;
                                                    SolidBL.DeletePointInHostElement(uiapp.ActiveUIDocument.Document, host, item);
                                                    flagToDeleteSketchPoint = true;
                                                }
                                                catch (Exception)
                                                {

                                                }
                                                uiapp.Application.FailuresProcessing -= DeleteWarnings.DeleteSketchWarning;
                                                // The face loop stops after the first hit even if
                                                // the deletion failed; in that case the flag stays
                                                // false and the next solid is tried.
                                                break;
                                            }
                                        }
                                    }
                                }
                                // Once a vertex is deleted, no further solids are checked for it.
                                if (flagToDeleteSketchPoint)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        #region others methods

        /// <summary>
        /// Checks that the start points and the ramp running points of both sides are apart
        /// </summary>
        /// <param name="uiapp">Main Revit object</param>        
        /// <param name="rampPoints">Ramp points</param>
        /// <param name="slopeRunning">Slope coefficients</param>
        /// <returns>True when both sides are valid</returns>
        public static bool CheckIfThereIsNoDifferenceBetweenStartEndElevationManual(UIApplication uiapp, RampPoints rampPoints, double slopeRunning)
        {
            // Returns true only when, on both sides, the top and bottom starting points differ in
            // Z by at least ShortCurveTolerance, and each StartingPointBot is at least that far
            // from its RampRunning. A failing side returns false at once.
            bool someRightCheckForZ = false;

            bool myChecker = (Math.Abs(rampPoints.LeftSide.StartingPointTop.Z - rampPoints.LeftSide.StartingPointBot.Z) < uiapp.Application.ShortCurveTolerance);
            bool myCheckerSecond = (Math.Abs(rampPoints.RightSide.StartingPointTop.Z - rampPoints.RightSide.StartingPointBot.Z) < uiapp.Application.ShortCurveTolerance);
            if (myChecker || myCheckerSecond)
            {
                return false;
            }
            else
            {
                // In the manual path RampRunning is taken from the selection, so its distance to
                // StartingPointBot is tested directly.
                bool myMiniCheckBot = rampPoints.LeftSide.StartingPointBot.DistanceTo(rampPoints.LeftSide.RampRunning) < uiapp.Application.ShortCurveTolerance;
                bool myMiniCheckTop = rampPoints.RightSide.StartingPointBot.DistanceTo(rampPoints.RightSide.RampRunning) < uiapp.Application.ShortCurveTolerance;
                //we need something to check when dragged slowly to prevet disapearing flare
                if (myMiniCheckBot || myMiniCheckTop)
                {
                    return false;
                }
                else
                {
                    someRightCheckForZ = true;
                }
            }
            return someRightCheckForZ;
        }

        /// <summary>
        /// Checks that the start points and the calculated ramp running points of both sides are apart
        /// </summary>
        /// <param name="uiapp">Main Revit object</param>        
        /// <param name="rampPoints">Ramp points</param>
        /// <param name="slopeRunning">Slope coefficients</param>
        /// <returns>True when both sides are valid</returns>
        public static bool CheckIfThereIsNoDifferenceBetweenStartEndElevation(UIApplication uiapp, RampPoints rampPoints, double slopeRunning)
        {
            // Same checks as the manual variant, except that RampRunning is not yet set, so it is
            // computed here with the formula of SearchingOtherPointsForRamp.
            bool someRightCheckForZ = false;

            bool myChecker = (Math.Abs(rampPoints.LeftSide.StartingPointTop.Z - rampPoints.LeftSide.StartingPointBot.Z) < uiapp.Application.ShortCurveTolerance);
            bool myCheckerSecond = (Math.Abs(rampPoints.RightSide.StartingPointTop.Z - rampPoints.RightSide.StartingPointBot.Z) < uiapp.Application.ShortCurveTolerance);
            if (myChecker || myCheckerSecond)
            {
                return false;
            }
            else
            {
                // A top Z of 10.5 and a bottom Z of 10 give 0.5, and at slope 0.0833 the running
                // length is about 6.
                double runningElevation = (rampPoints.LeftSide.StartingPointTop - rampPoints.LeftSide.StartingPointBot).Z;
                double runningElevationSecond = (rampPoints.RightSide.StartingPointTop - rampPoints.RightSide.StartingPointBot).Z;
                //we should check this by dirrived from slope
                double runningLength = Math.Abs(runningElevation / slopeRunning);
                double runningLengthSecond = Math.Abs(runningElevationSecond / slopeRunning);

                // Moved along RampRunningVector by the running length and lifted by the elevation,
                // the same way RampRunning is built later.
                XYZ myOwnCalculatedslopeRunning = rampPoints.LeftSide.StartingPointBot + rampPoints.LeftSide.RampRunningVector * runningLength;
                myOwnCalculatedslopeRunning = new XYZ(myOwnCalculatedslopeRunning.X, myOwnCalculatedslopeRunning.Y, myOwnCalculatedslopeRunning.Z + runningElevation);

                XYZ myOwnCalculatedslopeRunningSecond = rampPoints.RightSide.StartingPointBot + rampPoints.RightSide.RampRunningVector * runningLengthSecond;
                myOwnCalculatedslopeRunningSecond = new XYZ(myOwnCalculatedslopeRunningSecond.X, myOwnCalculatedslopeRunningSecond.Y, myOwnCalculatedslopeRunningSecond.Z + runningElevationSecond);

                // If either computed point falls within ShortCurveTolerance of its
                // StartingPointBot, the running line would be too short to build, and false is
                // returned.
                bool myMiniCheckBot = rampPoints.LeftSide.StartingPointBot.DistanceTo(myOwnCalculatedslopeRunning) < uiapp.Application.ShortCurveTolerance;
                bool myMiniCheckTop = rampPoints.RightSide.StartingPointBot.DistanceTo(myOwnCalculatedslopeRunningSecond) < uiapp.Application.ShortCurveTolerance;
                //we need something to check when dragged slowly to prevet disapearing flare
                if (myMiniCheckBot || myMiniCheckTop)
                {
                    return false;
                }
                else
                {
                    someRightCheckForZ = true;
                }
            }
            return someRightCheckForZ;
        }

        #endregion
    }
}
