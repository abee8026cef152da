/*
 * Computes the corner points of a curb ramp cut into a slab-like host element and writes them into
 * that host's shape editor. The data flow sets the order of calls. An initializer builds a
 * RampPoints object from the selection. SearchingStartPointsForRamp fixes each side's bottom start
 * point, and one of the elevation checks confirms there is a rise and a run. The manual or auto
 * search method then derives the running points and the side-flare points on the picked edge.
 * AddPointsToElement consumes those points inside one transaction group: it deletes or re-levels
 * existing shape vertices, adds six shape points joined by split lines, and can place a marker
 * family and paint faces.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Descartes;
using System;
using System.IO;
using CurbRampCreator.Entities;
using CurbRampCreator.Common;
using CurbRampCreator.Storage;
using UnitsNetExtensions;
using CurbRampCreator.FailureHandling;
using CurbRampCreator.Handlers;

namespace CurbRampCreator.Main
{
    /// <summary>
    /// Work on building the points for curb ramp
    /// </summary>
    public static class RampPointsCalculationBL
    {
        /// <summary>
        /// Searching for other points when user for manual option
        /// </summary>
        /// <param name="uiapp">link to revit and more</param>
        /// <param name="res">Calculated points</param>
        /// <param name="slopeRunning">The slope running</param>
        /// <param name="withoutFlaresLength">if there is no flare this is length</param>
        /// <param name="slopeFlares">The slope flares</param>
        /// <param name="dataFromSelection">data about selection user</param>
        public static void SearchingOtherPointsForRampManual(UIApplication uiapp, RampPoints res, double slopeRunning, double withoutFlaresLength, double slopeFlares, DataFromSelection dataFromSelection)
        {
            // Manual variant: RampRunning is already filled from the selection, so only the flare
            // geometry is derived here. For each side the method builds a flare plane through the
            // bottom start, the running point and a flare centre. It spans a large quad inside
            // that plane and takes the quad's first crossing with the picked edge as
            // SideFlareOnEdge. The left side is fully computed before the right one, with
            // identical steps.
            var doc = uiapp.ActiveUIDocument.Document;
            Plane leftPlane, rightPlane;
            // The straight line from the bottom start to the running point is evaluated at
            // normalized parameter 0.5 to get its midpoint, which anchors the flare centre.
            Autodesk.Revit.DB.Curve leftCurve = Line.CreateBound(res.LeftSide.StartingPointBot, res.LeftSide.RampRunning);
            Autodesk.Revit.DB.Curve rightCurve = Line.CreateBound(res.RightSide.StartingPointBot, res.RightSide.RampRunning);
            XYZ midpointLeft = leftCurve.Evaluate(0.5, true);
            XYZ midpointRight = rightCurve.Evaluate(0.5, true);
            // FlareElevation is half the rise of the running line because the midpoint sits
            // halfway up it. For example, a bottom start at Z 9.5 and a running point at Z 10.0
            // give a midpoint at Z 9.75 and a FlareElevation of 0.25.
            res.LeftSide.FlareElevation = (midpointLeft - res.LeftSide.StartingPointBot).Z;
            res.RightSide.FlareElevation = (midpointRight - res.RightSide.StartingPointBot).Z;
            // In the manual option the flare length is always the fixed length passed in, never
            // one derived from a slope.
            res.LeftSide.FlareLength = withoutFlaresLength;
            res.RightSide.FlareLength = withoutFlaresLength;
            // The left flare centre steps from the midpoint along the negated left tangent, while
            // the right one (below) steps along the right tangent unchanged, so the two centres
            // move in opposite senses along their tangents. Adding FlareElevation back to Z lifts
            // the centre by the other half of the rise. With the numbers above, 9.75 + 0.25 puts
            // it at Z 10.0, the running point's height, when the tangent has no Z component.
            res.LeftSide.CenterSideFlareOnFace = midpointLeft + (res.LeftSide.RampRunningTangent.Negate()) * res.LeftSide.FlareLength;
            res.LeftSide.CenterSideFlareOnFace = new XYZ(res.LeftSide.CenterSideFlareOnFace.X, res.LeftSide.CenterSideFlareOnFace.Y, res.LeftSide.CenterSideFlareOnFace.Z + (res.LeftSide.FlareElevation));
            res.RightSide.CenterSideFlareOnFace = midpointRight + (res.RightSide.RampRunningTangent) * res.RightSide.FlareLength;
            res.RightSide.CenterSideFlareOnFace = new XYZ(res.RightSide.CenterSideFlareOnFace.X, res.RightSide.CenterSideFlareOnFace.Y, res.RightSide.CenterSideFlareOnFace.Z + (res.RightSide.FlareElevation));
            // The plane through the bottom start, the running point and the flare centre is the
            // flare surface that the later points are built in. Plane.CreateByThreePoints needs
            // the three points not to be collinear, so a zero flare length or a tangent parallel
            // to the running line cannot give a plane.
            leftPlane = Plane.CreateByThreePoints(res.LeftSide.StartingPointBot, res.LeftSide.RampRunning, res.LeftSide.CenterSideFlareOnFace);
            XYZ leftCenterLineVector = (res.LeftSide.CenterSideFlareOnFace - res.LeftSide.RampRunning).Normalize();
            res.LeftSide.PointForSearchingFromCenter = res.LeftSide.CenterSideFlareOnFace + leftCenterLineVector * 2 * res.LeftSide.RampRunning.DistanceTo(res.LeftSide.StartingPointBot);
            XYZ leftCenterLineVectorFromBot = (res.LeftSide.StartingPointBot - res.LeftSide.RampRunning).Normalize();
            // Continuing from the running point through the bottom start by one running-line
            // length reflects the running point across the bottom start. This gives the quad a
            // corner on the far side of the ramp's lower end.
            res.LeftSide.PointForSearchingFromStartingBot = res.LeftSide.StartingPointBot + leftCenterLineVectorFromBot * (res.LeftSide.RampRunning.DistanceTo(res.LeftSide.StartingPointBot));
            UV leftResCoordsForSearchingPointsFromCenter = null;
            double resultdistleftFromCenter = 0;
            // Both search points lie on lines through points of the plane, so projecting keeps
            // them on it. The 3D point is rebuilt from the UV result as Origin + U·XVec + V·YVec,
            // the same pattern used for every projection below.
            leftPlane.Project(res.LeftSide.PointForSearchingFromCenter, out leftResCoordsForSearchingPointsFromCenter, out resultdistleftFromCenter);
            res.LeftSide.PointForSearchingFromCenterProjected = leftPlane.Origin + leftResCoordsForSearchingPointsFromCenter.U * leftPlane.XVec + leftResCoordsForSearchingPointsFromCenter.V * leftPlane.YVec;
            UV leftResCoordsForSearchingPointsFromStartingBot = null;
            double resultdistleftFromStartingBot = 0;
            leftPlane.Project(res.LeftSide.PointForSearchingFromStartingBot, out leftResCoordsForSearchingPointsFromStartingBot, out resultdistleftFromStartingBot);
            res.LeftSide.PointForSearchingFromStartingBotProjected = leftPlane.Origin + leftResCoordsForSearchingPointsFromStartingBot.U * leftPlane.XVec + leftResCoordsForSearchingPointsFromStartingBot.V * leftPlane.YVec;
            // The midpoint of the segment from the running point to the projected far centre point
            // is the pivot used to mirror the bottom search point.
            Autodesk.Revit.DB.Curve leftCurveForSearchingPointsFromCenter = Line.CreateBound(res.LeftSide.RampRunning, res.LeftSide.PointForSearchingFromCenterProjected);
            XYZ leftMidSideFlareOnFace = leftCurveForSearchingPointsFromCenter.Evaluate(0.5, true);
            XYZ leftFromCenterToBot = (leftMidSideFlareOnFace - res.LeftSide.PointForSearchingFromStartingBotProjected).Normalize();
            double leftFromCenterToBotDist = leftMidSideFlareOnFace.DistanceTo(res.LeftSide.PointForSearchingFromStartingBotProjected);
            // Moving from the midpoint by its own distance toward the side away from the bottom
            // search point reflects that point through the midpoint, which equals 2·mid − bottom.
            // For example, a midpoint at (5,0) and a bottom search point at (0,−3) give (10,3).
            res.LeftSide.PointForSearchingFromCenterNegate = leftMidSideFlareOnFace + leftFromCenterToBot * leftFromCenterToBotDist;
            UV resLeftprojectedForSearchingFromCenterNegate = null;
            double resultdistleftFromCenterNegate = 0;
            leftPlane.Project(res.LeftSide.PointForSearchingFromCenterNegate, out resLeftprojectedForSearchingFromCenterNegate, out resultdistleftFromCenterNegate);
            res.LeftSide.PointForSearchingFromCenterProjectedNegate = leftPlane.Origin + resLeftprojectedForSearchingFromCenterNegate.U * leftPlane.XVec + resLeftprojectedForSearchingFromCenterNegate.V * leftPlane.YVec;
            // The two offset vectors are applied once more to push the remaining corners outward.
            // The running point plus (running point − mirrored point) reflects the mirrored point
            // through the running point. The bottom search point plus (bottom − centre search
            // point) extends the centre-to-bottom direction by the same length again.
            XYZ leftFromCenterNegateToRunningPoint = res.LeftSide.RampRunning - res.LeftSide.PointForSearchingFromCenterProjectedNegate;
            XYZ leftFromCenterToStartingPoint = res.LeftSide.PointForSearchingFromStartingBotProjected - res.LeftSide.PointForSearchingFromCenterProjected;
            XYZ leftIncrementRunning = res.LeftSide.RampRunning + leftFromCenterNegateToRunningPoint;
            XYZ leftIncrementStarting = res.LeftSide.PointForSearchingFromStartingBotProjected + leftFromCenterToStartingPoint;
            UV leftFromCenterNegateToRunningPointProjected = null;
            UV leftFromCenterToStartingPointProjected = null;
            double resultL, resultR;
            resultL = resultR = -1.0;
            // The out distances from these two projections are not read afterwards; only the UV
            // results are rebuilt into the stored corner points.
            leftPlane.Project(leftIncrementRunning, out leftFromCenterNegateToRunningPointProjected, out resultL);
            res.LeftSide.FromCenterNegateToRunningPointProjected = leftPlane.Origin + leftFromCenterNegateToRunningPointProjected.U * leftPlane.XVec + leftFromCenterNegateToRunningPointProjected.V * leftPlane.YVec;
            leftPlane.Project(leftIncrementStarting, out leftFromCenterToStartingPointProjected, out resultR);
            res.LeftSide.FromCenterToStartingPointProjected = leftPlane.Origin + leftFromCenterToStartingPointProjected.U * leftPlane.XVec + leftFromCenterToStartingPointProjected.V * leftPlane.YVec;
            // The right side repeats every left-side step with its own plane, vectors and stored
            // points. The only difference is the unnegated tangent used earlier for its flare
            // centre.
            rightPlane = Plane.CreateByThreePoints(res.RightSide.StartingPointBot, res.RightSide.RampRunning, res.RightSide.CenterSideFlareOnFace);
            XYZ rightCenterLineVector = (res.RightSide.CenterSideFlareOnFace - res.RightSide.RampRunning).Normalize();
            res.RightSide.PointForSearchingFromCenter = res.RightSide.CenterSideFlareOnFace + rightCenterLineVector * 2 * res.RightSide.RampRunning.DistanceTo(res.RightSide.StartingPointBot);
            XYZ rightCenterLineVectorFromBot = (res.RightSide.StartingPointBot - res.RightSide.RampRunning).Normalize();
            res.RightSide.PointForSearchingFromStartingBot = res.RightSide.StartingPointBot + rightCenterLineVectorFromBot * (res.RightSide.RampRunning.DistanceTo(res.RightSide.StartingPointBot));
            UV rightResCoordsForSearchingPointsFromCenter = null;
            double resultdistrightFromCenter = 0;
            rightPlane.Project(res.RightSide.PointForSearchingFromCenter, out rightResCoordsForSearchingPointsFromCenter, out resultdistrightFromCenter);
            res.RightSide.PointForSearchingFromCenterProjected = rightPlane.Origin + rightResCoordsForSearchingPointsFromCenter.U * rightPlane.XVec + rightResCoordsForSearchingPointsFromCenter.V * rightPlane.YVec;
            UV rightResCoordsForSearchingPointsFromStartingBot = null;
            double resultdistrightFromStartingBot = 0;
            rightPlane.Project(res.RightSide.PointForSearchingFromStartingBot, out rightResCoordsForSearchingPointsFromStartingBot, out resultdistrightFromStartingBot);
            res.RightSide.PointForSearchingFromStartingBotProjected = rightPlane.Origin + rightResCoordsForSearchingPointsFromStartingBot.U * rightPlane.XVec + rightResCoordsForSearchingPointsFromStartingBot.V * rightPlane.YVec;
            Autodesk.Revit.DB.Curve rightCurveForSearchingPointsFromCenter = Line.CreateBound(res.RightSide.RampRunning, res.RightSide.PointForSearchingFromCenterProjected);
            XYZ rightMidSideFlareOnFace = rightCurveForSearchingPointsFromCenter.Evaluate(0.5, true);
            XYZ rightFromCenterToBot = (rightMidSideFlareOnFace - res.RightSide.PointForSearchingFromStartingBotProjected).Normalize();
            double rightFromCenterToBotDist = rightMidSideFlareOnFace.DistanceTo(res.RightSide.PointForSearchingFromStartingBotProjected);
            res.RightSide.PointForSearchingFromCenterNegate = rightMidSideFlareOnFace + rightFromCenterToBot * rightFromCenterToBotDist;
            UV resRightprojectedForSearchingFromCenterNegate = null;
            double resultdistrightFromCenterNegate = 0;
            rightPlane.Project(res.RightSide.PointForSearchingFromCenterNegate, out resRightprojectedForSearchingFromCenterNegate, out resultdistrightFromCenterNegate);
            res.RightSide.PointForSearchingFromCenterProjectedNegate = rightPlane.Origin + resRightprojectedForSearchingFromCenterNegate.U * rightPlane.XVec + resRightprojectedForSearchingFromCenterNegate.V * rightPlane.YVec;
            XYZ rightFromCenterNegateToRunningPoint = res.RightSide.RampRunning - res.RightSide.PointForSearchingFromCenterProjectedNegate;
            XYZ rightFromCenterToStartingPoint = res.RightSide.PointForSearchingFromStartingBotProjected - res.RightSide.PointForSearchingFromCenterProjected;
            XYZ rightIncrementRunning = res.RightSide.RampRunning + rightFromCenterNegateToRunningPoint;
            XYZ rightIncrementStarting = res.RightSide.PointForSearchingFromStartingBotProjected + rightFromCenterToStartingPoint;
            UV rightFromCenterNegateToRunningPointProjected = null;
            UV rightFromCenterToStartingPointProjected = null;
            rightPlane.Project(rightIncrementRunning, out rightFromCenterNegateToRunningPointProjected, out resultL);
            res.RightSide.FromCenterNegateToRunningPointProjected = rightPlane.Origin + rightFromCenterNegateToRunningPointProjected.U * rightPlane.XVec + rightFromCenterNegateToRunningPointProjected.V * rightPlane.YVec;
            rightPlane.Project(rightIncrementStarting, out rightFromCenterToStartingPointProjected, out resultR);
            res.RightSide.FromCenterToStartingPointProjected = rightPlane.Origin + rightFromCenterToStartingPointProjected.U * rightPlane.XVec + rightFromCenterToStartingPointProjected.V * rightPlane.YVec;
            Face leftFace = null;
            TessellatedShapeBuilder builderLeftToolFace = new TessellatedShapeBuilder();
            // The quad corners are listed in the order running-side extension, mirrored centre
            // point, far centre point, bottom-side extension, which walks around the outline so
            // the tessellated face does not cross itself.
            TessellatedFace faceLeftTool = new TessellatedFace(new List<XYZ>()
                    {
                        res.LeftSide.FromCenterNegateToRunningPointProjected,
                        res.LeftSide.PointForSearchingFromCenterProjectedNegate,
                        res.LeftSide.PointForSearchingFromCenterProjected,
                        res.LeftSide.FromCenterToStartingPointProjected,
                    }, ElementId.InvalidElementId);
            // The face set is opened as a solid, but a single quad cannot close a volume. Target
            // AnyGeometry with Fallback Salvage lets the builder still return what it could build
            // instead of failing outright.
            builderLeftToolFace.OpenConnectedFaceSet(true);
            builderLeftToolFace.AddFace(faceLeftTool);
            builderLeftToolFace.CloseConnectedFaceSet();
            builderLeftToolFace.Target = TessellatedShapeBuilderTarget.AnyGeometry;
            builderLeftToolFace.Fallback = TessellatedShapeBuilderFallback.Salvage;
            builderLeftToolFace.Build();
            TessellatedShapeBuilderResult resultLeftToolFace = builderLeftToolFace.GetBuildResult();
            // When no face set was built or the outcome is Nothing, leftFace stays null. The check
            // before the edge intersection then skips both sides, so neither SideFlareOnEdge is
            // set by this call.
            if (resultLeftToolFace.GetNumberOfFaceSets() > 0)
            {
                var outcomeleftToolFace = resultLeftToolFace.Outcome;
                if (outcomeleftToolFace != TessellatedShapeBuilderOutcome.Nothing)
                {
                    // The first geometric object is read as a Solid, and its first face stands for
                    // the whole flare quad in the edge intersection below.
                    var toolVolumeLeftFace = resultLeftToolFace.GetGeometricalObjects().First() as Solid;
                    leftFace = toolVolumeLeftFace.Faces.get_Item(0);
                }
            }
            Face rightFace = null;
            TessellatedShapeBuilder builderRightToolFace = new TessellatedShapeBuilder();
            TessellatedFace faceRightTool = new TessellatedFace(new List<XYZ>()
                    {
                        res.RightSide.FromCenterNegateToRunningPointProjected,
                        res.RightSide.PointForSearchingFromCenterProjectedNegate,
                        res.RightSide.PointForSearchingFromCenterProjected,
                        res.RightSide.FromCenterToStartingPointProjected,
                    }, ElementId.InvalidElementId);
            builderRightToolFace.OpenConnectedFaceSet(true);
            builderRightToolFace.AddFace(faceRightTool);
            builderRightToolFace.CloseConnectedFaceSet();
            builderRightToolFace.Target = TessellatedShapeBuilderTarget.AnyGeometry;
            builderRightToolFace.Fallback = TessellatedShapeBuilderFallback.Salvage;
            builderRightToolFace.Build();
            TessellatedShapeBuilderResult resultRightToolFace = builderRightToolFace.GetBuildResult();
            if (resultRightToolFace.GetNumberOfFaceSets() > 0)
            {
                var outcomeRightToolFace = resultRightToolFace.Outcome;
                if (outcomeRightToolFace != TessellatedShapeBuilderOutcome.Nothing)
                {
                    var toolVolumeRightFace = resultRightToolFace.GetGeometricalObjects().First() as Solid;
                    rightFace = toolVolumeRightFace.Faces.get_Item(0);
                }
            }
            // Both quads must exist; one missing face leaves both sides without an edge point.
            if (leftFace != null && rightFace != null)
            {
                SetComparisonResult resultLeftFace;
                SetComparisonResult resultRightFace;
                IntersectionResultArray resultLeftSlab = null;
                IntersectionResultArray resultRightSlab = null;
                // Face.Intersect with the picked edge reports where the flare quad crosses it.
                // Only the first intersection is kept as SideFlareOnEdge. A Disjoint result or an
                // empty array leaves the value as it was, and AddPointsToElement later reports a
                // null edge point as a calculation failure.
                resultLeftFace = leftFace.Intersect(dataFromSelection.PickedEdge, out resultLeftSlab);
                if (resultLeftFace != SetComparisonResult.Disjoint)
                {
                    if (resultLeftSlab.Size > 0)
                    {
                        IntersectionResult iSec = resultLeftSlab.get_Item(0);
                        res.LeftSide.SideFlareOnEdge = iSec.XYZPoint;
                    }
                }
                // Same test for the right flare quad against the same picked edge, filling the
                // right SideFlareOnEdge.
                resultRightFace = rightFace.Intersect(dataFromSelection.PickedEdge, out resultRightSlab);
                if (resultRightFace != SetComparisonResult.Disjoint)
                {
                    if (resultRightSlab.Size > 0)
                    {
                        IntersectionResult iSec = resultRightSlab.get_Item(0);
                        res.RightSide.SideFlareOnEdge = iSec.XYZPoint;
                    }
                }
            }
        }

        /// <summary>
        /// Searching other points for ramp when user for auto ramp option
        /// </summary>
        /// <param name="uiapp">link to revit and more</param>
        /// <param name="res">Calculated points</param>
        /// <param name="slopeRunning">The slop running</param>
        /// <param name="withoutFlares">If it is without flares</param>
        /// <param name="withoutFlaresLength">Length without flares</param>
        /// <param name="slopeFlares">Only flares slope</param>
        /// <param name="dataFromSelection">Data about selecion pick</param>
        public static void SearchingOtherPointsForRamp(UIApplication uiapp, RampPoints res, double slopeRunning, bool withoutFlares, double withoutFlaresLength, double slopeFlares, DataFromSelection dataFromSelection)
        {
            // Auto variant: unlike the manual method, it first computes RunningElevation,
            // RunningLength and RampRunning from the start points and the running slope. It can
            // also size the flares from their own slope. From the flare centres onward it performs
            // the same plane, search-point, quad and edge-intersection steps as the manual method.
            var doc = uiapp.ActiveUIDocument.Document;
            // RunningElevation is top Z minus bottom Z, so it is negative when the bottom start
            // lies above the top start. For example, a top at 10.0 and a bottom at 10.5 give −0.5.
            res.LeftSide.RunningElevation = (res.LeftSide.StartingPointTop - res.LeftSide.StartingPointBot).Z;
            res.RightSide.RunningElevation = (res.RightSide.StartingPointTop - res.RightSide.StartingPointBot).Z;
            // The running length is the absolute rise divided by the running slope. For example, a
            // rise of 0.5 with slopeRunning 0.0833 gives about 6.0. The absolute value keeps the
            // length positive whatever the sign of the rise or slope.
            res.LeftSide.RunningLength = Math.Abs(res.LeftSide.RunningElevation / slopeRunning);
            res.RightSide.RunningLength = Math.Abs(res.RightSide.RunningElevation / slopeRunning);
            // The running point starts at the bottom start, moves along RampRunningVector by
            // RunningLength, and is then shifted in Z by RunningElevation. Because Bot.Z + (Top.Z
            // − Bot.Z) = Top.Z, it ends at the top start's height when the running vector is
            // horizontal and unit length.
            res.LeftSide.RampRunning = res.LeftSide.StartingPointBot + res.LeftSide.RampRunningVector * res.LeftSide.RunningLength;
            res.LeftSide.RampRunning = new XYZ(res.LeftSide.RampRunning.X, res.LeftSide.RampRunning.Y, res.LeftSide.RampRunning.Z + res.LeftSide.RunningElevation);
            res.RightSide.RampRunning = res.RightSide.StartingPointBot + res.RightSide.RampRunningVector * res.RightSide.RunningLength;
            res.RightSide.RampRunning = new XYZ(res.RightSide.RampRunning.X, res.RightSide.RampRunning.Y, res.RightSide.RampRunning.Z + res.RightSide.RunningElevation);
            Plane leftPlane, rightPlane;
            Autodesk.Revit.DB.Curve leftCurve = Line.CreateBound(res.LeftSide.StartingPointBot, res.LeftSide.RampRunning);
            Autodesk.Revit.DB.Curve rightCurve = Line.CreateBound(res.RightSide.StartingPointBot, res.RightSide.RampRunning);
            XYZ midpointLeft = leftCurve.Evaluate(0.5, true);
            XYZ midpointRight = rightCurve.Evaluate(0.5, true);
            res.LeftSide.FlareElevation = (midpointLeft - res.LeftSide.StartingPointBot).Z;
            res.RightSide.FlareElevation = (midpointRight - res.RightSide.StartingPointBot).Z;
            // Without flares, both sides use the fixed length. Otherwise each flare length is its
            // half-rise divided by the flare slope. For example, a FlareElevation of 0.25 with
            // slopeFlares 0.1 gives a flare length of 2.5 on that side.
            if (withoutFlares)
            {
                res.LeftSide.FlareLength = withoutFlaresLength;
                res.RightSide.FlareLength = withoutFlaresLength;
            }
            else
            {
                res.LeftSide.FlareLength = Math.Abs(res.LeftSide.FlareElevation / slopeFlares);
                res.RightSide.FlareLength = Math.Abs(res.RightSide.FlareElevation / slopeFlares);
            }
            // From here the flare centre, the plane, the search points and the projected quad
            // corners are built exactly as in the manual method, using the values just computed.
            res.LeftSide.CenterSideFlareOnFace = midpointLeft + (res.LeftSide.RampRunningTangent.Negate()) * res.LeftSide.FlareLength;
            res.LeftSide.CenterSideFlareOnFace = new XYZ(res.LeftSide.CenterSideFlareOnFace.X, res.LeftSide.CenterSideFlareOnFace.Y, res.LeftSide.CenterSideFlareOnFace.Z + (res.LeftSide.FlareElevation));
            res.RightSide.CenterSideFlareOnFace = midpointRight + (res.RightSide.RampRunningTangent) * res.RightSide.FlareLength;
            res.RightSide.CenterSideFlareOnFace = new XYZ(res.RightSide.CenterSideFlareOnFace.X, res.RightSide.CenterSideFlareOnFace.Y, res.RightSide.CenterSideFlareOnFace.Z + (res.RightSide.FlareElevation));
            leftPlane = Plane.CreateByThreePoints(res.LeftSide.StartingPointBot, res.LeftSide.RampRunning, res.LeftSide.CenterSideFlareOnFace);
            XYZ leftCenterLineVector = (res.LeftSide.CenterSideFlareOnFace - res.LeftSide.RampRunning).Normalize();
            res.LeftSide.PointForSearchingFromCenter = res.LeftSide.CenterSideFlareOnFace + leftCenterLineVector * 2 * res.LeftSide.RampRunning.DistanceTo(res.LeftSide.StartingPointBot);
            XYZ leftCenterLineVectorFromBot = (res.LeftSide.StartingPointBot - res.LeftSide.RampRunning).Normalize();
            res.LeftSide.PointForSearchingFromStartingBot = res.LeftSide.StartingPointBot + leftCenterLineVectorFromBot * (res.LeftSide.RampRunning.DistanceTo(res.LeftSide.StartingPointBot));
            UV leftResCoordsForSearchingPointsFromCenter = null;
            double resultdistleftFromCenter = 0;
            leftPlane.Project(res.LeftSide.PointForSearchingFromCenter, out leftResCoordsForSearchingPointsFromCenter, out resultdistleftFromCenter);
            res.LeftSide.PointForSearchingFromCenterProjected = leftPlane.Origin + leftResCoordsForSearchingPointsFromCenter.U * leftPlane.XVec + leftResCoordsForSearchingPointsFromCenter.V * leftPlane.YVec;
            UV leftResCoordsForSearchingPointsFromStartingBot = null;
            double resultdistleftFromStartingBot = 0;
            leftPlane.Project(res.LeftSide.PointForSearchingFromStartingBot, out leftResCoordsForSearchingPointsFromStartingBot, out resultdistleftFromStartingBot);
            res.LeftSide.PointForSearchingFromStartingBotProjected = leftPlane.Origin + leftResCoordsForSearchingPointsFromStartingBot.U * leftPlane.XVec + leftResCoordsForSearchingPointsFromStartingBot.V * leftPlane.YVec;
            Autodesk.Revit.DB.Curve leftCurveForSearchingPointsFromCenter = Line.CreateBound(res.LeftSide.RampRunning, res.LeftSide.PointForSearchingFromCenterProjected);
            XYZ leftMidSideFlareOnFace = leftCurveForSearchingPointsFromCenter.Evaluate(0.5, true);
            XYZ leftFromCenterToBot = (leftMidSideFlareOnFace - res.LeftSide.PointForSearchingFromStartingBotProjected).Normalize();
            double leftFromCenterToBotDist = leftMidSideFlareOnFace.DistanceTo(res.LeftSide.PointForSearchingFromStartingBotProjected);
            res.LeftSide.PointForSearchingFromCenterNegate = leftMidSideFlareOnFace + leftFromCenterToBot * leftFromCenterToBotDist;
            UV resLeftprojectedForSearchingFromCenterNegate = null;
            double resultdistleftFromCenterNegate = 0;
            leftPlane.Project(res.LeftSide.PointForSearchingFromCenterNegate, out resLeftprojectedForSearchingFromCenterNegate, out resultdistleftFromCenterNegate);
            res.LeftSide.PointForSearchingFromCenterProjectedNegate = leftPlane.Origin + resLeftprojectedForSearchingFromCenterNegate.U * leftPlane.XVec + resLeftprojectedForSearchingFromCenterNegate.V * leftPlane.YVec;
            XYZ leftFromCenterNegateToRunningPoint = res.LeftSide.RampRunning - res.LeftSide.PointForSearchingFromCenterProjectedNegate;
            XYZ leftFromCenterToStartingPoint = res.LeftSide.PointForSearchingFromStartingBotProjected - res.LeftSide.PointForSearchingFromCenterProjected;
            XYZ leftIncrementRunning = res.LeftSide.RampRunning + leftFromCenterNegateToRunningPoint;
            XYZ leftIncrementStarting = res.LeftSide.PointForSearchingFromStartingBotProjected + leftFromCenterToStartingPoint;
            UV leftFromCenterNegateToRunningPointProjected = null;
            UV leftFromCenterToStartingPointProjected = null;
            double resultL, resultR;
            resultL = resultR = -1.0;
            leftPlane.Project(leftIncrementRunning, out leftFromCenterNegateToRunningPointProjected, out resultL);
            res.LeftSide.FromCenterNegateToRunningPointProjected = leftPlane.Origin + leftFromCenterNegateToRunningPointProjected.U * leftPlane.XVec + leftFromCenterNegateToRunningPointProjected.V * leftPlane.YVec;
            leftPlane.Project(leftIncrementStarting, out leftFromCenterToStartingPointProjected, out resultR);
            res.LeftSide.FromCenterToStartingPointProjected = leftPlane.Origin + leftFromCenterToStartingPointProjected.U * leftPlane.XVec + leftFromCenterToStartingPointProjected.V * leftPlane.YVec;
            rightPlane = Plane.CreateByThreePoints(res.RightSide.StartingPointBot, res.RightSide.RampRunning, res.RightSide.CenterSideFlareOnFace);
            XYZ rightCenterLineVector = (res.RightSide.CenterSideFlareOnFace - res.RightSide.RampRunning).Normalize();
            res.RightSide.PointForSearchingFromCenter = res.RightSide.CenterSideFlareOnFace + rightCenterLineVector * 2 * res.RightSide.RampRunning.DistanceTo(res.RightSide.StartingPointBot);
            XYZ rightCenterLineVectorFromBot = (res.RightSide.StartingPointBot - res.RightSide.RampRunning).Normalize();
            res.RightSide.PointForSearchingFromStartingBot = res.RightSide.StartingPointBot + rightCenterLineVectorFromBot * (res.RightSide.RampRunning.DistanceTo(res.RightSide.StartingPointBot));
            UV rightResCoordsForSearchingPointsFromCenter = null;
            double resultdistrightFromCenter = 0;
            rightPlane.Project(res.RightSide.PointForSearchingFromCenter, out rightResCoordsForSearchingPointsFromCenter, out resultdistrightFromCenter);
            res.RightSide.PointForSearchingFromCenterProjected = rightPlane.Origin + rightResCoordsForSearchingPointsFromCenter.U * rightPlane.XVec + rightResCoordsForSearchingPointsFromCenter.V * rightPlane.YVec;
            UV rightResCoordsForSearchingPointsFromStartingBot = null;
            double resultdistrightFromStartingBot = 0;
            rightPlane.Project(res.RightSide.PointForSearchingFromStartingBot, out rightResCoordsForSearchingPointsFromStartingBot, out resultdistrightFromStartingBot);
            res.RightSide.PointForSearchingFromStartingBotProjected = rightPlane.Origin + rightResCoordsForSearchingPointsFromStartingBot.U * rightPlane.XVec + rightResCoordsForSearchingPointsFromStartingBot.V * rightPlane.YVec;
            Autodesk.Revit.DB.Curve rightCurveForSearchingPointsFromCenter = Line.CreateBound(res.RightSide.RampRunning, res.RightSide.PointForSearchingFromCenterProjected);
            XYZ rightMidSideFlareOnFace = rightCurveForSearchingPointsFromCenter.Evaluate(0.5, true);
            XYZ rightFromCenterToBot = (rightMidSideFlareOnFace - res.RightSide.PointForSearchingFromStartingBotProjected).Normalize();
            double rightFromCenterToBotDist = rightMidSideFlareOnFace.DistanceTo(res.RightSide.PointForSearchingFromStartingBotProjected);
            res.RightSide.PointForSearchingFromCenterNegate = rightMidSideFlareOnFace + rightFromCenterToBot * rightFromCenterToBotDist;
            UV resRightprojectedForSearchingFromCenterNegate = null;
            double resultdistrightFromCenterNegate = 0;
            rightPlane.Project(res.RightSide.PointForSearchingFromCenterNegate, out resRightprojectedForSearchingFromCenterNegate, out resultdistrightFromCenterNegate);
            res.RightSide.PointForSearchingFromCenterProjectedNegate = rightPlane.Origin + resRightprojectedForSearchingFromCenterNegate.U * rightPlane.XVec + resRightprojectedForSearchingFromCenterNegate.V * rightPlane.YVec;
            XYZ rightFromCenterNegateToRunningPoint = res.RightSide.RampRunning - res.RightSide.PointForSearchingFromCenterProjectedNegate;
            XYZ rightFromCenterToStartingPoint = res.RightSide.PointForSearchingFromStartingBotProjected - res.RightSide.PointForSearchingFromCenterProjected;
            XYZ rightIncrementRunning = res.RightSide.RampRunning + rightFromCenterNegateToRunningPoint;
            XYZ rightIncrementStarting = res.RightSide.PointForSearchingFromStartingBotProjected + rightFromCenterToStartingPoint;
            UV rightFromCenterNegateToRunningPointProjected = null;
            UV rightFromCenterToStartingPointProjected = null;
            rightPlane.Project(rightIncrementRunning, out rightFromCenterNegateToRunningPointProjected, out resultL);
            res.RightSide.FromCenterNegateToRunningPointProjected = rightPlane.Origin + rightFromCenterNegateToRunningPointProjected.U * rightPlane.XVec + rightFromCenterNegateToRunningPointProjected.V * rightPlane.YVec;
            rightPlane.Project(rightIncrementStarting, out rightFromCenterToStartingPointProjected, out resultR);
            res.RightSide.FromCenterToStartingPointProjected = rightPlane.Origin + rightFromCenterToStartingPointProjected.U * rightPlane.XVec + rightFromCenterToStartingPointProjected.V * rightPlane.YVec;
            Face leftFace = null;
            TessellatedShapeBuilder builderLeftToolFace = new TessellatedShapeBuilder();
            TessellatedFace faceLeftTool = new TessellatedFace(new List<XYZ>()
                    {
                        res.LeftSide.FromCenterNegateToRunningPointProjected,
                        res.LeftSide.PointForSearchingFromCenterProjectedNegate,
                        res.LeftSide.PointForSearchingFromCenterProjected,
                        res.LeftSide.FromCenterToStartingPointProjected,
                    }, ElementId.InvalidElementId);
            builderLeftToolFace.OpenConnectedFaceSet(true);
            builderLeftToolFace.AddFace(faceLeftTool);
            builderLeftToolFace.CloseConnectedFaceSet();
            builderLeftToolFace.Target = TessellatedShapeBuilderTarget.AnyGeometry;
            builderLeftToolFace.Fallback = TessellatedShapeBuilderFallback.Salvage;
            builderLeftToolFace.Build();
            // The solid is held outside the block here, but only its first face is used
            // afterwards.
            Solid toolVolumeLeftFace = null;
            TessellatedShapeBuilderResult resultLeftToolFace = builderLeftToolFace.GetBuildResult();
            if (resultLeftToolFace.GetNumberOfFaceSets() > 0)
            {
                var outcomeleftToolFace = resultLeftToolFace.Outcome;
                if (outcomeleftToolFace != TessellatedShapeBuilderOutcome.Nothing)
                {
                    toolVolumeLeftFace = resultLeftToolFace.GetGeometricalObjects().First() as Solid;
                    leftFace = toolVolumeLeftFace.Faces.get_Item(0);
                }
            }
            Face rightFace = null;
            TessellatedShapeBuilder builderRightToolFace = new TessellatedShapeBuilder();
            TessellatedFace faceRightTool = new TessellatedFace(new List<XYZ>()
                    {
                        res.RightSide.FromCenterNegateToRunningPointProjected,
                        res.RightSide.PointForSearchingFromCenterProjectedNegate,
                        res.RightSide.PointForSearchingFromCenterProjected,
                        res.RightSide.FromCenterToStartingPointProjected,
                    }, ElementId.InvalidElementId);
            builderRightToolFace.OpenConnectedFaceSet(true);
            builderRightToolFace.AddFace(faceRightTool);
            builderRightToolFace.CloseConnectedFaceSet();
            builderRightToolFace.Target = TessellatedShapeBuilderTarget.AnyGeometry;
            builderRightToolFace.Fallback = TessellatedShapeBuilderFallback.Salvage;
            builderRightToolFace.Build();
            Solid toolVolumeRightFace = null;
            TessellatedShapeBuilderResult resultRightToolFace = builderRightToolFace.GetBuildResult();
            if (resultRightToolFace.GetNumberOfFaceSets() > 0)
            {
                var outcomeRightToolFace = resultRightToolFace.Outcome;
                if (outcomeRightToolFace != TessellatedShapeBuilderOutcome.Nothing)
                {
                    toolVolumeRightFace = resultRightToolFace.GetGeometricalObjects().First() as Solid;
                    rightFace = toolVolumeRightFace.Faces.get_Item(0);
                }
            }
            // As in the manual method, both flare quads must have been built. Each side's first
            // crossing with the picked edge becomes its SideFlareOnEdge, and a side with no
            // crossing keeps its previous value.
            if (leftFace != null && rightFace != null)
            {
                SetComparisonResult resultLeftFace;
                SetComparisonResult resultRightFace;
                IntersectionResultArray resultLeftSlab = null;
                IntersectionResultArray resultRightSlab = null;
                resultLeftFace = leftFace.Intersect(dataFromSelection.PickedEdge, out resultLeftSlab);
                if (resultLeftFace != SetComparisonResult.Disjoint)
                {
                    if (resultLeftSlab.Size > 0)
                    {
                        IntersectionResult iSec = resultLeftSlab.get_Item(0);
                        res.LeftSide.SideFlareOnEdge = iSec.XYZPoint;
                    }
                }
                resultRightFace = rightFace.Intersect(dataFromSelection.PickedEdge, out resultRightSlab);
                if (resultRightFace != SetComparisonResult.Disjoint)
                {
                    if (resultRightSlab.Size > 0)
                    {
                        IntersectionResult iSec = resultRightSlab.get_Item(0);
                        res.RightSide.SideFlareOnEdge = iSec.XYZPoint;
                    }
                }
            }
        }

        /// <summary>
        /// Initialize points for calculating in manual option
        /// </summary>
        /// <param name="dataFromSelection">datafrom selection stracture</param>
        /// <returns>class parameters for further calculating</returns>
        public static RampPoints InitializeRampPointsManual(DataFromSelection dataFromSelection)
        {
            // Manual initializer: selection points 0 and 1 become the left and right top start
            // points. Points 3 and 2 become the left and right running points, so Points must hold
            // at least four entries. The bottom start points are not set here;
            // SearchingStartPointsForRamp fills them later.
            RampPoints res = null;

            res = new RampPoints
            {
                LeftSide = new OneSidePoints
                {
                    StartingPointTop = dataFromSelection.Points[0],
                    ParameterOnEdge = dataFromSelection.FirstParameter,
                    RampRunning = dataFromSelection.Points[3],
                    RampRunningTangent = dataFromSelection.FirstRampRunningTangent,
                    RampRunningVector = dataFromSelection.FirstRampRunningVector
                },
                RightSide = new OneSidePoints
                {
                    StartingPointTop = dataFromSelection.Points[1],
                    ParameterOnEdge = dataFromSelection.SecondParameter,
                    RampRunning = dataFromSelection.Points[2],
                    RampRunningTangent = dataFromSelection.SecondRampRunningTangent,
                    RampRunningVector = dataFromSelection.SecondRampRunningVector
                },
                IsLeftFirst = dataFromSelection.IsFirstLeft
            };

            return res;
        }


        /// <summary>
        /// Initialize points for calculating in auto ramp option
        /// </summary>
        /// <param name="dataFromSelection">datafrom selection stracture</param>
        /// <param name="isRectangularNormals">if the running vectors are taken rectangular to the edge</param>
        /// <returns>class parameters for further calculating</returns>
        public static RampPoints InitializeRampPoints(DataFromSelection dataFromSelection, bool isRectangularNormals)
        {
            // Auto initializer: only selection points 0 and 1 are used, as the top start points.
            // RampRunning stays unset until SearchingOtherPointsForRamp computes it from the
            // slope.
            RampPoints res = null;

            res = new RampPoints
            {
                LeftSide = new OneSidePoints
                {
                    StartingPointTop = dataFromSelection.Points[0],
                    ParameterOnEdge = dataFromSelection.FirstParameter,
                    RampRunningTangent = dataFromSelection.FirstRampRunningTangent,
                    RampRunningVector = dataFromSelection.FirstRampRunningVector
                },
                RightSide = new OneSidePoints
                {
                    StartingPointTop = dataFromSelection.Points[1],
                    ParameterOnEdge = dataFromSelection.SecondParameter,
                    RampRunningTangent = dataFromSelection.SecondRampRunningTangent,
                    RampRunningVector = dataFromSelection.SecondRampRunningVector
                },
                IsLeftFirst = dataFromSelection.IsFirstLeft
            };
            // With rectangular normals both sides share one running direction (ToCenterVector) and
            // one tangent (EdgeVector), replacing the per-side vectors copied above.
            if (isRectangularNormals)
            {
                res.LeftSide.RampRunningVector = dataFromSelection.ToCenterVector;
                res.RightSide.RampRunningVector = dataFromSelection.ToCenterVector;
                res.LeftSide.RampRunningTangent = dataFromSelection.EdgeVector;
                res.RightSide.RampRunningTangent = dataFromSelection.EdgeVector;
            }

            return res;
        }


        /// <summary>
        /// Calculate starting points for curb ramp by intersect with pick element.
        /// And first point is elevation of pick point and second is the host element elevation min(z) points
        /// </summary>
        /// <param name="uiapp">link to revit and more</param>
        /// <param name="rampPoints">point for calculate and searching and it will be changed in this method</param>
        /// <param name="isTargetSpesified">if user pick target element in this session</param>
        /// <param name="rampHeight">ramp height pick if host element is choosed</param>
        /// <param name="offsetFromTarget">offset from target if host element is choosed</param>
        /// <param name="dataFromSelection">selection object</param>
        public static void SearchingStartPointsForRamp(UIApplication uiapp, RampPoints rampPoints, bool isTargetSpesified, double rampHeight, double offsetFromTarget, DataFromSelection dataFromSelection)
        {
            // When a target is specified, each bottom start is dropped onto the target solid's
            // upper surface beneath its top start's XY, plus offsetFromTarget. Otherwise it is the
            // top start shifted vertically by rampHeight. If the target branch finds no
            // intersection, the bottom points are left as they were.
            var doc = uiapp.ActiveUIDocument.Document;
            if (isTargetSpesified)
            {
                // The picked element ids are held as strings in the selection data and parsed back
                // into ElementIds before lookup.
                var pickTargetElement = doc.GetElement(ElementId.Parse(dataFromSelection.PickedTargetElement));
                var pickHostElement = doc.GetElement(ElementId.Parse(dataFromSelection.PickedHostElement));
                var boundingBoxTargetElement = pickTargetElement.get_BoundingBox(null);
                var boundingBoxHostElement = pickHostElement.get_BoundingBox(null);
                // The bounding boxes of target and host are merged into one box whose Z range and
                // diagonal size the probing geometry.
                double maxZelev = Math.Max(boundingBoxTargetElement.Max.Z, boundingBoxHostElement.Max.Z);
                double minZelev = Math.Min(boundingBoxTargetElement.Min.Z, boundingBoxHostElement.Min.Z);
                double maxXelev = Math.Max(boundingBoxTargetElement.Max.X, boundingBoxHostElement.Max.X);
                double minXelev = Math.Min(boundingBoxTargetElement.Min.X, boundingBoxHostElement.Min.X);
                double maxYelev = Math.Max(boundingBoxTargetElement.Max.Y, boundingBoxHostElement.Max.Y);
                double minYelev = Math.Min(boundingBoxTargetElement.Min.Y, boundingBoxHostElement.Min.Y);
                XYZ bottomP = new XYZ(minXelev, minYelev, minZelev);
                XYZ topP = new XYZ(maxXelev, maxYelev, maxZelev);
                double heightElement = Math.Abs(maxZelev - minZelev);
                // The diagonal of the merged box is the longest straight distance inside it, so a
                // probe that long from any point in the box reaches past its far side.
                double diagonalSolid = bottomP.DistanceTo(topP);
                // Each side gets a vertical rectangle standing at its top start's XY. It spans
                // from the merged box's minimum to maximum Z and runs backward against
                // RampRunningVector by the diagonal. For example, with Z from 0 to 2 and a
                // diagonal of 30, the rectangle is 2 tall and 30 long.
                var leftIncrement = new XYZ(rampPoints.LeftSide.StartingPointTop.X, rampPoints.LeftSide.StartingPointTop.Y, maxZelev);
                var leftIncrementBottom = new XYZ(rampPoints.LeftSide.StartingPointTop.X, rampPoints.LeftSide.StartingPointTop.Y, minZelev);
                var leftIncrement1 = leftIncrement + (rampPoints.LeftSide.RampRunningVector.Negate() * diagonalSolid);
                var leftIncrementBottom1 = leftIncrementBottom + (rampPoints.LeftSide.RampRunningVector.Negate() * diagonalSolid);
                var rightIncrement = new XYZ(rampPoints.RightSide.StartingPointTop.X, rampPoints.RightSide.StartingPointTop.Y, maxZelev);
                var rightIncrementBottom = new XYZ(rampPoints.RightSide.StartingPointTop.X, rampPoints.RightSide.StartingPointTop.Y, minZelev);
                var rightIncrement1 = rightIncrement + (rampPoints.RightSide.RampRunningVector.Negate() * diagonalSolid);
                var rightIncrementBottom1 = rightIncrementBottom + (rampPoints.RightSide.RampRunningVector.Negate() * diagonalSolid);
                // The rectangle is turned into geometry with the same one-face builder settings as
                // the flare quads. If the build yields nothing, the tool volume stays null.
                Solid toolVolumeLeft = null;
                TessellatedShapeBuilder builderLeftTool = new TessellatedShapeBuilder();
                TessellatedFace faceLeftTool = new TessellatedFace(new List<XYZ>() { leftIncrementBottom, leftIncrement, leftIncrement1, leftIncrementBottom1 }, ElementId.InvalidElementId);
                builderLeftTool.OpenConnectedFaceSet(true);
                builderLeftTool.AddFace(faceLeftTool);
                builderLeftTool.CloseConnectedFaceSet();
                builderLeftTool.Target = TessellatedShapeBuilderTarget.AnyGeometry;
                builderLeftTool.Fallback = TessellatedShapeBuilderFallback.Salvage;
                builderLeftTool.Build();
                TessellatedShapeBuilderResult resultLeftTool = builderLeftTool.GetBuildResult();
                if (resultLeftTool.GetNumberOfFaceSets() > 0)
                {
                    var outcomeLeft = resultLeftTool.Outcome;
                    if (outcomeLeft != TessellatedShapeBuilderOutcome.Nothing)
                    {
                        toolVolumeLeft = resultLeftTool.GetGeometricalObjects().First() as Solid;
                    }
                }
                Solid toolVolumeRight = null;
                TessellatedShapeBuilder builderRightTool = new TessellatedShapeBuilder();
                TessellatedFace faceRightTool = new TessellatedFace(new List<XYZ>() { rightIncrementBottom, rightIncrement, rightIncrement1, rightIncrementBottom1 }, ElementId.InvalidElementId);
                builderRightTool.OpenConnectedFaceSet(true);
                builderRightTool.AddFace(faceRightTool);
                builderRightTool.CloseConnectedFaceSet();
                builderRightTool.Target = TessellatedShapeBuilderTarget.AnyGeometry;
                builderRightTool.Fallback = TessellatedShapeBuilderFallback.Salvage;
                builderRightTool.Build();
                TessellatedShapeBuilderResult resultRightTool = builderRightTool.GetBuildResult();
                if (resultRightTool.GetNumberOfFaceSets() > 0)
                {
                    var outcomeRight = resultRightTool.Outcome;
                    if (outcomeRight != TessellatedShapeBuilderOutcome.Nothing)
                    {
                        toolVolumeRight = resultRightTool.GetGeometricalObjects().First() as Solid;
                    }
                }
                // Intersecting each rectangle with the target solid keeps only the part where the
                // rectangle passes through the target.
                var intersectedSolidLeft = BooleanOperationsUtils.ExecuteBooleanOperation(toolVolumeLeft, dataFromSelection.PickedTargetSolid, BooleanOperationsType.Intersect);
                var intersectedSolidRight = BooleanOperationsUtils.ExecuteBooleanOperation(toolVolumeRight, dataFromSelection.PickedTargetSolid, BooleanOperationsType.Intersect);
                // Both sides must produce a non-zero surface area and at least one point, or no
                // bottom start points are set in this branch.
                if (intersectedSolidLeft.SurfaceArea > 0 && intersectedSolidRight.SurfaceArea > 0)
                {
                    var pointsL = SolidBL.GetAllPointsFromSolid(intersectedSolidLeft);
                    var pointsR = SolidBL.GetAllPointsFromSolid(intersectedSolidRight);
                    if (pointsL.Any() && pointsR.Any())
                    {
                        // The intersection's vertices are flattened to XY, and the one with the
                        // smallest LengthSquared against the top start's XY is kept as the
                        // sampling location for that side.
                        var lstUVleft = pointsL.Select(a => new UV(a.X, a.Y)).ToList();
                        UV uvLeftPoint = new UV(rampPoints.LeftSide.StartingPointTop.X, rampPoints.LeftSide.StartingPointTop.Y);
                        var uvLefOrderedByMinDistance = lstUVleft.OrderBy(a => a.LengthSquared(uvLeftPoint)).First();
                        var lstUVright = pointsR.Select(a => new UV(a.X, a.Y)).ToList();
                        UV uvRightPoint = new UV(rampPoints.RightSide.StartingPointTop.X, rampPoints.RightSide.StartingPointTop.Y);
                        var uvRightOrderedByMinDistance = lstUVright.OrderBy(a => a.LengthSquared(uvRightPoint)).First();
                        // A vertical probe through that XY runs from the merged box's top plus its
                        // height down to its bottom minus its height, so it clears the box at both
                        // ends. For example, Z from 0 to 2 gives a probe from 4 down to −2.
                        var pntLeftBellow = new XYZ(uvLefOrderedByMinDistance.U, uvLefOrderedByMinDistance.V, maxZelev + heightElement);
                        var pntLeftTop = new XYZ(uvLefOrderedByMinDistance.U, uvLefOrderedByMinDistance.V, minZelev - heightElement);
                        Autodesk.Revit.DB.Curve intersectLineLeft = Autodesk.Revit.DB.Line.CreateBound(pntLeftBellow, pntLeftTop);
                        var pntRightBellow = new XYZ(uvRightOrderedByMinDistance.U, uvRightOrderedByMinDistance.V, maxZelev + heightElement);
                        var pntRightTop = new XYZ(uvRightOrderedByMinDistance.U, uvRightOrderedByMinDistance.V, minZelev - heightElement);
                        Autodesk.Revit.DB.Curve intersectLineRight = Autodesk.Revit.DB.Line.CreateBound(pntRightBellow, pntRightTop);
                        // CurveSegmentsInside returns only the probe pieces lying inside the
                        // target solid.
                        SolidCurveIntersectionOptions intersectOption = new SolidCurveIntersectionOptions();
                        intersectOption.ResultType = SolidCurveIntersectionMode.CurveSegmentsInside;
                        SolidCurveIntersection resultSolidLeft = dataFromSelection.PickedTargetSolid.IntersectWithCurve(intersectLineLeft, intersectOption);
                        SolidCurveIntersection resutlSolidRight = dataFromSelection.PickedTargetSolid.IntersectWithCurve(intersectLineRight, intersectOption);
                        // The inside pieces are tessellated into points, and the highest Z among
                        // them is the target's upper surface at that XY. An empty result leaves
                        // nothing for First to return.
                        var intersectedLeft = resultSolidLeft.SelectMany(a => a.Tessellate()).ToList();
                        var intersectedRight = resutlSolidRight.SelectMany(a => a.Tessellate()).ToList();
                        var intersectedLeftPoint = intersectedLeft.OrderByDescending(a => a.Z).First().Z;
                        var intersectedRightPoint = intersectedRight.OrderByDescending(a => a.Z).First().Z;
                        // The bottom start keeps the top start's own XY, not the sampled vertex's
                        // XY, and takes the surface Z plus offsetFromTarget. For example, a
                        // surface at 9.5 with an offset of 0.02 gives Z 9.52.
                        rampPoints.LeftSide.StartingPointBot = new XYZ(rampPoints.LeftSide.StartingPointTop.X, rampPoints.LeftSide.StartingPointTop.Y, intersectedLeftPoint + offsetFromTarget);
                        rampPoints.RightSide.StartingPointBot = new XYZ(rampPoints.RightSide.StartingPointTop.X, rampPoints.RightSide.StartingPointTop.Y, intersectedRightPoint + offsetFromTarget);
                    }
                }
            }
            else
            {
                // Without a target, the bottom start is the top start moved by rampHeight in Z.
                // For example, a top at Z 10.0 with rampHeight 0.5 gives 10.5, and a negative
                // rampHeight places it below.
                rampPoints.LeftSide.StartingPointBot = new XYZ(rampPoints.LeftSide.StartingPointTop.X, rampPoints.LeftSide.StartingPointTop.Y, rampPoints.LeftSide.StartingPointTop.Z + rampHeight);
                rampPoints.RightSide.StartingPointBot = new XYZ(rampPoints.RightSide.StartingPointTop.X, rampPoints.RightSide.StartingPointTop.Y, rampPoints.RightSide.StartingPointTop.Z + rampHeight);
            }
        }

        /// <summary>
        /// Adding all points to element after calculating, manual option
        /// </summary>
        /// <param name="uiapp">link to revit and more</param>
        /// <param name="dataFromSelection">The data from selection object</param>
        /// <param name="rampPoints">The ramp points object</param>
        /// <param name="isFamilyNeeded">If needed family or not</param>
        /// <param name="materialId">Material for ramp</param>
        /// <param name="errorMessage">Error occure</param>
        /// <returns>If transaction is succceded</returns>
        public static bool AddPointsToElement(UIApplication uiapp, DataFromSelection dataFromSelection, RampPoints rampPoints, bool isFamilyNeeded, ElementId materialId, out string errorMessage)
        {
            // Success is defined by the inner point-adding transaction's final status, and it
            // decides whether the whole group is assimilated or rolled back.
            bool isSucceded = false;
            errorMessage = string.Empty;
            var doc = uiapp.ActiveUIDocument.Document;
            // All edits made here, including the vertex deletions, the edge re-levelling, the
            // marker family and the painting, run inside this group, so a rollback at the end
            // undoes every transaction committed inside it.
            using (var tr = new TransactionGroup(doc))
            {
                tr.Start(ApplicationSettings.CurbRampTransactionName);
                // These storage objects are constructed with true at the start and again with
                // false before the group ends, bracketing the edits; only their constructors are
                // called.
                new ObjectOutlineStorageForUpdater(uiapp.ActiveUIDocument.Document, true);
                new IsogypsumUpdateSlabStorageForUpdater(uiapp.ActiveUIDocument.Document, true);
                SlabShapeEditor shapeEditor = null;
                shapeEditor = SolidBL.GetSlabShapeEditorFromPickedElement(doc, dataFromSelection.PickedHostElement, true);
                // All six computed points must be non-null before any geometry is touched;
                // otherwise the method only collects error messages and fails.
                if (rampPoints.LeftSide.StartingPointBot != null && rampPoints.RightSide.StartingPointBot != null && rampPoints.LeftSide.RampRunning != null && rampPoints.RightSide.RampRunning != null && rampPoints.LeftSide.SideFlareOnEdge != null && rampPoints.RightSide.SideFlareOnEdge != null)
                {
                    var sketch = RevitDBUtils.GetSketchFromHostObject(doc, dataFromSelection.PickedHostElement);
                    var curveArrArray = sketch.Profile;
                    // The profile of the host's sketch is flattened into one list of curves drawn
                    // from every curve array, not only the first loop.
                    var outerBoundary = curveArrArray.Cast<CurveArray>().SelectMany(a => a.Cast<Autodesk.Revit.DB.Curve>()).ToList();
                    rampPoints.ExtendToBoundary(outerBoundary);
                    // The spline segments are taken from the highlighted loop between the two edge
                    // points, after ExtendToBoundary has adjusted the ramp points against the
                    // sketch curves.
                    var splinesBetweenPoints = dataFromSelection.HighlightedLoop.GetSplineBetweenPoints(rampPoints.LeftSide.SideFlareOnEdge, rampPoints.RightSide.SideFlareOnEdge);
                    List<Solid> toolVolumeLI = null;
                    // The real points are replaced by sketch points before the tool solids are
                    // built, so those solids are computed from the replaced coordinates.
                    rampPoints.TemporaryReplacingRealPointsWithSketchPoints();
                    toolVolumeLI = SolidBL.GetSolidForSearchingPointsToDelete(uiapp, dataFromSelection, rampPoints, splinesBetweenPoints);
                    bool isItLineEdge = CurvesBL.IsItStraightEdge(uiapp.Application, splinesBetweenPoints);
                    bool isDeleteSpline = false;
                    // On a straight edge the edge vertices are re-levelled by interpolation and
                    // isDeleteSpline stays false. On any other edge InterpolateEdgeOfRamp decides,
                    // and a true result sends the method to the interpolation error below.
                    if (isItLineEdge)
                    {
                        var tempData = new TempDataForInterpolation(rampPoints, dataFromSelection);
                        SearchingAndDeleteSubElementsOnEdge(uiapp, dataFromSelection, tempData);
                    }
                    else
                        isDeleteSpline = SolidBL.InterpolateEdgeOfRamp(uiapp, dataFromSelection, toolVolumeLI, splinesBetweenPoints, outerBoundary, rampPoints.LeftSide.RunningLength);
                    if (!isDeleteSpline)
                    {
                        // The shape editor is fetched again with false after the edge work, and
                        // the interior vertices covered by the tool solids are deleted before any
                        // new points are added.
                        shapeEditor = SolidBL.GetSlabShapeEditorFromPickedElement(doc, dataFromSelection.PickedHostElement, false);
                        SearchingAndDeleteSubElementsOnEdge(uiapp, dataFromSelection, rampPoints, splinesBetweenPoints, toolVolumeLI);
                        new IsogypsumUpdateSlabStorageForUpdater(uiapp.ActiveUIDocument.Document, false);
                        // A separate transaction adds the six ramp points; the editor is fetched
                        // once more inside it so the additions go through a fresh editor.
                        using (var tr1 = new Transaction(doc, "valvidex. AddingPoints"))
                        {
                            tr1.Start();
                            shapeEditor = SolidBL.GetSlabShapeEditorFromPickedElement(doc, dataFromSelection.PickedHostElement, false);
                            // Each AddPoint result is kept so that a null return can be detected;
                            // the points are added before IsEnabled is checked.
                            var paintedPointEditedSideFlareOnFaceGet = shapeEditor.AddPoint(rampPoints.LeftSide.SideFlareOnEdge);
                            var paintedPointLeftFlareFaceBottom = shapeEditor.AddPoint(rampPoints.LeftSide.StartingPointBot);
                            var paintedPointLeftFlareFaceTop = shapeEditor.AddPoint(rampPoints.LeftSide.RampRunning);
                            var paintedPointRightSideFlareEditedOnEdgeGet = shapeEditor.AddPoint(rampPoints.RightSide.SideFlareOnEdge);
                            var paintedPointFlareFaceBottomRight = shapeEditor.AddPoint(rampPoints.RightSide.StartingPointBot);
                            var paintedPoinRightPlateCenteralExpandedGet = shapeEditor.AddPoint(rampPoints.RightSide.RampRunning);
                            if (shapeEditor.IsEnabled)
                            {
                                // The split lines run from each running point down to its bottom
                                // start, across between the two running points, and from each
                                // running point out to its edge point. That gives five lines in
                                // all, so each flare and the running slope become separate faces.
                                if (paintedPointLeftFlareFaceBottom != null && paintedPointFlareFaceBottomRight != null && paintedPointLeftFlareFaceTop != null && paintedPoinRightPlateCenteralExpandedGet != null && paintedPointEditedSideFlareOnFaceGet != null && paintedPointRightSideFlareEditedOnEdgeGet != null)
                                {
                                    shapeEditor.AddSplitLine(paintedPointLeftFlareFaceTop, paintedPointLeftFlareFaceBottom);
                                    shapeEditor.AddSplitLine(paintedPoinRightPlateCenteralExpandedGet, paintedPointFlareFaceBottomRight);
                                    shapeEditor.AddSplitLine(paintedPoinRightPlateCenteralExpandedGet, paintedPointLeftFlareFaceTop);
                                    shapeEditor.AddSplitLine(paintedPointRightSideFlareEditedOnEdgeGet, paintedPoinRightPlateCenteralExpandedGet);
                                    shapeEditor.AddSplitLine(paintedPointLeftFlareFaceTop, paintedPointEditedSideFlareOnFaceGet);
                                    // An exception from Commit is swallowed; the status read after
                                    // this block then reports the transaction as not committed,
                                    // and the group is rolled back.
                                    try
                                    {
                                        tr1.Commit();
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                else
                                {
                                    // Each missing group of points adds its own message, and later
                                    // messages are joined to earlier ones by a blank line, so
                                    // several failures are reported together.
                                    if (paintedPointLeftFlareFaceBottom == null || paintedPointFlareFaceBottomRight == null)
                                        errorMessage = "VALVIDEX. Curb points failed to be added to element." + MultiLanguage.Localized("error.restart");
                                    if (paintedPointLeftFlareFaceTop == null || paintedPoinRightPlateCenteralExpandedGet == null)
                                    {
                                        if (errorMessage != string.Empty)
                                            errorMessage = errorMessage + Environment.NewLine + Environment.NewLine;
                                        errorMessage = errorMessage + "VALVIDEX. Curb points failed to be added to element." + MultiLanguage.Localized("error.mistake");
                                    }
                                    if (paintedPointEditedSideFlareOnFaceGet == null || paintedPointRightSideFlareEditedOnEdgeGet == null)
                                    {
                                        if (errorMessage != string.Empty)
                                            errorMessage = errorMessage + Environment.NewLine + Environment.NewLine;
                                        errorMessage = errorMessage + "VALVIDEX. Curb points failed to be added to element." + MultiLanguage.Localized("error.tryAgain");
                                    }
                                    // Rolling back with clear-after-rollback set discards the
                                    // pending failure messages as well as the added points.
                                    var failureOptions = tr1.GetFailureHandlingOptions();
                                    failureOptions = failureOptions.SetClearAfterRollback(true);
                                    tr1.RollBack(failureOptions);
                                }
                            }
                            else
                            {
                                errorMessage = "VALVIDEX. Curb shape editing of element is not enabled." + MultiLanguage.Localized("error.restart");
                                var failureOptions = tr1.GetFailureHandlingOptions();
                                failureOptions = failureOptions.SetClearAfterRollback(true);
                                tr1.RollBack(failureOptions);
                            }
                            // Whatever branch ran, success is read from the transaction status, so
                            // only a committed point transaction counts.
                            isSucceded = tr1.GetStatus() == TransactionStatus.Committed;
                        }
                    }
                    else
                    {
                        // A true result from InterpolateEdgeOfRamp lands here: no points are added
                        // and the group will be rolled back.
                        errorMessage = "VALVIDEX. Curb edge failed to be interpolated." + MultiLanguage.Localized("error.restart");
                        isSucceded = false;
                    }
                }
                else
                {
                    // Same message building as for failed shape points, but for points that were
                    // never calculated, checked pair by pair for bottom, running and edge points.
                    if (rampPoints.LeftSide.StartingPointBot == null || rampPoints.RightSide.StartingPointBot == null)
                        errorMessage = "VALVIDEX.  Curb points failed to be calculated." + MultiLanguage.Localized("error.restart");
                    if (rampPoints.LeftSide.RampRunning == null || rampPoints.RightSide.RampRunning == null)
                    {
                        if (errorMessage != string.Empty)
                            errorMessage = errorMessage + Environment.NewLine + Environment.NewLine;
                        errorMessage = errorMessage + "VALVIDEX.  Curb points failed to be calculated." + MultiLanguage.Localized("error.mistake");
                    }
                    if (rampPoints.LeftSide.SideFlareOnEdge == null || rampPoints.RightSide.SideFlareOnEdge == null)
                    {
                        if (errorMessage != string.Empty)
                            errorMessage = errorMessage + Environment.NewLine + Environment.NewLine;
                        errorMessage = errorMessage + "VALVIDEX.  Curb points failed to be calculated." + MultiLanguage.Localized("error.tryAgain");
                    }
                    isSucceded = false;
                }
                if (isSucceded)
                {
                    // The highlighted loop is refreshed from the new geometry using the left edge
                    // point. The marker family and painting run only if a loop is still available
                    // afterwards.
                    dataFromSelection.UpdateHighlightedLoopWithNewGeometry(doc, rampPoints.LeftSide.SideFlareOnEdge);

                    if (dataFromSelection.HighlightedLoop != null)
                    {
                        if (isFamilyNeeded)
                            InsertAdaptiveFamilyAsText(doc, rampPoints);

                        if (materialId != null)
                        {
                            // A material id is used only when it is non-null and differs from the
                            // invalid id, compared through their string forms; the faces of the
                            // new slopes are then painted with it.
                            if (materialId.ToString() != ElementId.InvalidElementId.ToString())
                            {
                                var facesFromSlope = SolidBL.GetFacesFromSolidForCurrentRampPoints(doc, dataFromSelection, rampPoints);
                                SolidBL.PaintFacesWithMaterial(doc, dataFromSelection.PickedHostElement, facesFromSlope, materialId);
                            }
                        }
                    }
                    // The view model's data is stored only after a successful edit.
                    ApplicationSettings.CurbRampViewModel.StorageData();
                }
                new ObjectOutlineStorageForUpdater(uiapp.ActiveUIDocument.Document, false);
                new IsogypsumUpdateSlabStorageForUpdater(uiapp.ActiveUIDocument.Document, false);
                // Assimilate merges the inner transactions into one undo step; on failure the
                // rollback discards everything done since the group started.
                if (isSucceded)
                    tr.Assimilate();
                else
                    tr.RollBack();
                return tr.GetStatus() == TransactionStatus.Committed;
            }
        }

        /// <summary>
        /// Insert additional family to show the points from calculation 
        /// </summary>
        /// <param name="doc">current document</param>
        /// <param name="rampPoints">calcalated point</param>
        private static void InsertAdaptiveFamilyAsText(Document doc, RampPoints rampPoints)
        {
            // Places one adaptive marker instance at the six calculated points, loading its family
            // if needed. Older marker instances that overlap the new one are then deleted in a
            // second transaction.
            var adaptiveInstance = default(FamilyInstance);
            bool isCommitted = false;
            using (var tr = new Transaction(doc, "VALVIDEX. Curb Adaptive Family"))
            {
                tr.Start();
                Family af = null;
                // An already loaded family is found by comparing family names with the resource
                // file name stripped of its extension.
                var familyDefinition = new FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.Family)).Cast<Autodesk.Revit.DB.Family>().Where(a => a.Name == Path.GetFileNameWithoutExtension(Properties.Resources.VALVIDEX_AdaptiveTestPoints)).ToList();
                if (familyDefinition.Any())
                    af = familyDefinition.First();
                if (af == null)
                {
                    string assemblyLocation = System.Reflection.Assembly.GetExecutingAssembly().Location;
                    string directoryLocation = Path.GetDirectoryName(assemblyLocation);
                    // For host versions above the number tested here, the family file is looked
                    // for in a version-specific Resources folder beside the assembly's parent
                    // folder instead of the assembly folder itself.
                    var versionNumber = int.Parse(doc.Application.VersionNumber);
                    if (versionNumber > 2025)
                    {
                        directoryLocation = Directory.GetParent(directoryLocation)?.FullName;
                        directoryLocation = Path.Combine(directoryLocation, $"Resources{versionNumber}");
                    }
                    string path = Path.Combine(directoryLocation, "6.2_CurbRampTestPoints.rfa");
                    if (File.Exists(path))
                    {
                        try
                        {
                            // A failed load is swallowed, leaving the family null, and the
                            // transaction is then rolled back.
                            doc.LoadFamily(path, out af);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                if (af != null)
                {
                    // The first symbol of the family is used to create the adaptive instance.
                    var symbol = doc.GetElement(af.GetFamilySymbolIds().First()) as FamilySymbol;
                    adaptiveInstance = AdaptiveComponentInstanceUtils.CreateAdaptiveComponentInstance(doc, symbol);

                    IList<ElementId> pointIds = new List<ElementId>();
                    pointIds = AdaptiveComponentInstanceUtils.GetInstancePointElementRefIds(adaptiveInstance);
                    foreach (var ed in pointIds)
                    {
                        Element elemntXYZ = doc.GetElement(ed);
                        if (elemntXYZ != null)
                        {
                            ReferencePoint referencePoint = elemntXYZ as ReferencePoint;
                            if (referencePoint != null)
                            {
                                // Placement points are matched by name to the six ramp points; any
                                // point with another name keeps its default position.
                                if (referencePoint.Name == "RampRunningRight")
                                    referencePoint.Position = rampPoints.RightSide.RampRunning;
                                else if (referencePoint.Name == "StartBotRight")
                                    referencePoint.Position = rampPoints.RightSide.StartingPointBot;
                                else if (referencePoint.Name == "SideFlareEditedOnEdgeRight")
                                    referencePoint.Position = rampPoints.RightSide.SideFlareOnEdge;
                                else if (referencePoint.Name == "RampRunningLeft")
                                    referencePoint.Position = rampPoints.LeftSide.RampRunning;
                                else if (referencePoint.Name == "StartBotLeft")
                                    referencePoint.Position = rampPoints.LeftSide.StartingPointBot;
                                else if (referencePoint.Name == "SideFlareEditedOnEdgeLeft")
                                    referencePoint.Position = rampPoints.LeftSide.SideFlareOnEdge;
                            }
                        }
                    }
                    tr.Commit();
                }
                else
                    tr.RollBack();
                isCommitted = tr.GetStatus() == TransactionStatus.Committed;
            }
            // Cleanup runs only when the new instance was committed, because its id is needed to
            // exclude it from the search.
            if (isCommitted)
            {
                // Candidates are family instances, other than the new one, whose family parameter
                // string matches the marker family name and that have a location and a transform.
                var fInstances = new FilteredElementCollector(doc).
                    OfClass(typeof(FamilyInstance)).
                    Where(a => a.Id != adaptiveInstance.Id).
                    Cast<FamilyInstance>().
                    Where(a => a.get_Parameter(BuiltInParameter.ELEM_FAMILY_PARAM).AsValueString() == Properties.Resources.VALVIDEX_AdaptiveTestPointsBuiltInName).
                    Where(a => a.Location != null).
                    Where(a => a.GetTransform() != null).
                    ToList();
                if (fInstances.Any())
                {
                    var deleteIds = new List<ElementId>();
                    foreach (var ea in fInstances)
                    {
                        // Only instances that the overlap check reports against the new instance
                        // are collected for deletion.
                        var canDTInstansce = CurvesBL.CheckIfAdaptiveFamiliesOverlap(ea, adaptiveInstance);
                        if (canDTInstansce)
                            deleteIds.Add(ea.Id);
                    }
                    using (var tr = new Transaction(doc, "VALVIDEX. Curb Adaptive Family Deleting"))
                    {
                        tr.Start();
                        doc.Delete(deleteIds);
                        tr.Commit();
                    }
                }
            }
        }


        /// <summary>
        /// Deleting the shape points of the host element that lie inside the tool solids
        /// </summary>
        /// <param name="uiapp">the uiapp tag</param>
        /// <param name="dataFromSelection">the data from selection</param>
        /// <param name="rampPoints">The ramp points object</param>
        /// <param name="splinesBetweenPoints">spline between walls</param>
        /// <param name="toolVolumes">solids for searching the points to delete</param>
        private static void SearchingAndDeleteSubElementsOnEdge(UIApplication uiapp, DataFromSelection dataFromSelection, RampPoints rampPoints, List<Autodesk.Revit.DB.Curve> splinesBetweenPoints, List<Solid> toolVolumes)
        {
            // For every interior vertex of the host's shape, a vertical probe through its XY is
            // tested against each face of each tool solid. A vertex is deleted on the first
            // crossing found, then the next vertex is processed.
            var document = uiapp.ActiveUIDocument.Document;
            var shapeEditor = SolidBL.GetSlabShapeEditorFromPickedElement(document, dataFromSelection.PickedHostElement, false);
            if (toolVolumes != null)
            {
                if (toolVolumes.Any())
                {
                    Element basedElement = uiapp.ActiveUIDocument.Document.GetElement(ElementId.Parse(dataFromSelection.PickedHostElement));
                    BoundingBoxXYZ boundingBoxXYZ = basedElement.get_BoundingBox(null);
                    // The probe reaches 10 internal units above and below the host's bounding box,
                    // so it spans the whole host whatever the vertex height.
                    double minZ = boundingBoxXYZ.Min.Z - 10;
                    double maxZ = boundingBoxXYZ.Max.Z + 10;
                    SlabShapeVertexArray vertices = shapeEditor.SlabShapeVertices;
                    foreach (SlabShapeVertex vertex in vertices)
                    {
                        // Only interior vertices are considered; edge and corner vertices are left
                        // to the interpolation overload.
                        if (vertex.VertexType == SlabShapeVertexType.Interior)
                        {
                            foreach (var item in toolVolumes)
                            {
                                var deleted = false;
                                foreach (Face itemFace in item.Faces)
                                {
                                    var planarFacePnt = vertex.Position;
                                    var curveLInForIntersection = Autodesk.Revit.DB.Line.CreateBound(new XYZ(planarFacePnt.X, planarFacePnt.Y, maxZ), new XYZ(planarFacePnt.X, planarFacePnt.Y, minZ));
                                    IntersectionResultArray intersectionResults = null;
                                    var setComparisonResult = itemFace.Intersect(curveLInForIntersection, out intersectionResults);
                                    // Disjoint and the three empty results mean no usable
                                    // crossing; any other result with at least one intersection
                                    // point marks the vertex for deletion.
                                    if (setComparisonResult != SetComparisonResult.Disjoint && setComparisonResult != SetComparisonResult.LeftEmpty && setComparisonResult != SetComparisonResult.RightEmpty && setComparisonResult != SetComparisonResult.BothEmpty)
                                    {
                                        if (intersectionResults != null)
                                        {
                                            if (intersectionResults.Size > 0)
                                            {
                                                try
                                                {
                                                    // The warning handler is attached only around the
                                                    // single deletion call and detached right after,
                                                    // whether or not the deletion throws.
                                                    uiapp.Application.FailuresProcessing += DeleteWarnings.DeleteSketchWarning;
                                                    SolidBL.DeletePointInHostElement(uiapp.ActiveUIDocument.Document, basedElement, vertex);
                                                    deleted = true;
                                                }
                                                catch (Exception)
                                                { }
                                                uiapp.Application.FailuresProcessing -= DeleteWarnings.DeleteSketchWarning;
                                                // After a crossing has been found, the face loop
                                                // stops even if deletion failed. In that case
                                                // deleted stays false and the next tool solid is
                                                // still tried.
                                                break;
                                            }
                                        }
                                    }
                                }
                                // A successful deletion ends the search over tool solids for this
                                // vertex.
                                if (deleted)
                                    break;
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Modifying the elevation of the shape points on the picked edge by interpolating between ramp points
        /// </summary>
        /// <param name="uiapp">the uiapp tag</param>
        /// <param name="dataFromSelection">the data from selection</param>
        /// <param name="tempData">ramp points intervals for interpolation</param>
        private static void SearchingAndDeleteSubElementsOnEdge(UIApplication uiapp, DataFromSelection dataFromSelection, TempDataForInterpolation tempData)
        {
            // Re-levels the edge and corner vertices that lie on the picked edge. Each vertex is
            // placed in the interval of computed ramp points whose edge parameters enclose it, and
            // its height is interpolated linearly between that interval's two end points.
            var document = uiapp.ActiveUIDocument.Document;
            var shapeEditor = SolidBL.GetSlabShapeEditorFromPickedElement(document, dataFromSelection.PickedHostElement, false);
            Element basedElement = uiapp.ActiveUIDocument.Document.GetElement(ElementId.Parse(dataFromSelection.PickedHostElement));
            var edgeAll = dataFromSelection.PickedEdge;
            // The edge's start and end parameters bound the parameter range. They are needed when
            // an interval wraps past the end of the edge back to its start.
            double indexStart = edgeAll.GetEndParameter(0);
            double indexEnd = edgeAll.GetEndParameter(1);
            Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(document);
            try
            {
                transaction.Start($"{CurbRampCreator.Common.StringConstants.EPSILON_CHAR}.Curb.Adding");
                SlabShapeVertexArray vertices = shapeEditor.SlabShapeVertices;
                foreach (SlabShapeVertex vertex in vertices)
                {
                    if (vertex.VertexType == SlabShapeVertexType.Edge || vertex.VertexType == SlabShapeVertexType.Corner)
                    {
                        // Projecting the vertex onto the picked edge yields its distance and
                        // parameter; only vertices within ShortCurveTolerance of the edge are
                        // treated as lying on it.
                        var result = dataFromSelection.PickedEdge.Project(vertex.Position);
                        if (result.Distance < uiapp.Application.ShortCurveTolerance)
                        {
                            var parameterMDL = result.Parameter;
                            (TempPointForInterpolationData, TempPointForInterpolationData) searchedTuple = (null, null);
                            foreach (var item in tempData.Intervals)
                            {
                                // When the second end's parameter is below the first's, the
                                // interval wraps past the edge's end. A vertex matches if it lies
                                // from the first end up to the edge end, or from the edge start up
                                // to the second end.
                                if (item.Item2.ParameterOnEdge < item.Item1.ParameterOnEdge)
                                {
                                    if ((parameterMDL >= item.Item1.ParameterOnEdge && parameterMDL <= indexEnd) || (parameterMDL >= indexStart && parameterMDL <= item.Item2.ParameterOnEdge))
                                    {
                                        searchedTuple = item;
                                        break;
                                    }
                                }
                                else
                                {
                                    // A plain interval matches when the vertex parameter lies
                                    // between its two ends inclusive. At a shared endpoint the
                                    // first interval in the list wins.
                                    if (parameterMDL >= item.Item1.ParameterOnEdge && parameterMDL <= item.Item2.ParameterOnEdge)
                                    {
                                        searchedTuple = item;
                                        break;
                                    }
                                }
                            }

                            if (searchedTuple.Item1 != null)
                            {
                                var parameter = 0.5;
                                if (searchedTuple.Item2.ParameterOnEdge < searchedTuple.Item1.ParameterOnEdge)
                                {
                                    // For a wrapped interval the span is (end − first) + (second −
                                    // start). For example, with start 0, end 10, first 8 and
                                    // second 2, the span is 4. A vertex at 9 gets (9 − 8)/4 =
                                    // 0.25, and a vertex at 1 gets (10 − 8 + 1 − 0)/4 = 0.75.
                                    if ((parameterMDL >= searchedTuple.Item1.ParameterOnEdge && parameterMDL <= indexEnd))
                                        parameter = (parameterMDL - searchedTuple.Item1.ParameterOnEdge) / (indexEnd - searchedTuple.Item1.ParameterOnEdge + searchedTuple.Item2.ParameterOnEdge - indexStart);
                                    else if ((parameterMDL >= indexStart && parameterMDL <= searchedTuple.Item2.ParameterOnEdge))
                                        parameter = (indexEnd - searchedTuple.Item1.ParameterOnEdge + parameterMDL - indexStart) / (indexEnd - searchedTuple.Item1.ParameterOnEdge + searchedTuple.Item2.ParameterOnEdge - indexStart);
                                }
                                else
                                {
                                    // For a plain interval the fraction is the vertex's share of
                                    // the interval. For example, ends at 2 and 6 with the vertex
                                    // at 3 give 0.25.
                                    parameter = (parameterMDL - searchedTuple.Item1.ParameterOnEdge) / (searchedTuple.Item2.ParameterOnEdge - searchedTuple.Item1.ParameterOnEdge);
                                }
                                var zElev1 = searchedTuple.Item1.Position.Z;
                                var zElev2 = searchedTuple.Item2.Position.Z;
                                var deltaOffset = 0.0;
                                // Equal end heights skip the interpolation, and the offset is that
                                // height measured from the host elevation.
                                if (zElev1 == zElev2)
                                    deltaOffset = zElev1 - dataFromSelection.HostObjectElevation;
                                else
                                {
                                    // For example, end heights 10.0 and 10.5 at fraction 0.25 give
                                    // 10.125, and a host elevation of 10.0 turns that into an
                                    // offset of 0.125.
                                    var interpolatedZ = zElev1 + parameter * (zElev2 - zElev1);
                                    deltaOffset = interpolatedZ - dataFromSelection.HostObjectElevation;
                                }
                                // A zero offset leaves the vertex untouched; otherwise
                                // ModifySubElement applies the offset to it.
                                if (deltaOffset != 0)
                                    shapeEditor.ModifySubElement(vertex, deltaOffset);
                            }
                        }
                    }
                }
                transaction.Commit();
            }
            finally
            {
                // The finally block disposes the transaction even when an exception skips Commit;
                // disposing a started but uncommitted transaction rolls its changes back.
                transaction.Dispose();
            }
        }

        /// <summary>
        /// Checking that there is a difference between start and end elevation, manual option
        /// </summary>
        /// <param name="uiapp">link to revit and more</param>
        /// <param name="rampPoints">The ramp points object</param>
        /// <param name="slopeRunning">The slope running</param>
        /// <returns>True if the ramp has a height and a running length</returns>
        public static bool CheckIfThereIsNoDifferenceBetweenStartEndElevationManual(UIApplication uiapp, RampPoints rampPoints, double slopeRunning)
        {
            // Returns true only when both sides have a rise of at least ShortCurveTolerance and a
            // non-trivial run. Despite the method name, false means the ramp cannot be built. The
            // slope argument is not used in this manual variant because the running points are
            // already given.
            bool isDifferent = true;
            var tolerance = uiapp.Application.ShortCurveTolerance;
            bool isLeftSameElevation = Math.Abs(rampPoints.LeftSide.StartingPointTop.Z - rampPoints.LeftSide.StartingPointBot.Z) < tolerance;
            bool isRightSameElevation = Math.Abs(rampPoints.RightSide.StartingPointTop.Z - rampPoints.RightSide.StartingPointBot.Z) < tolerance;
            // The non-short-circuit | evaluates both sides, but either side with no measurable
            // rise makes the result false.
            if (isLeftSameElevation | isRightSameElevation)
                return false;
            // In the manual option the running point comes from the selection, so a running point
            // that coincides with the bottom start within tolerance means there is no run.
            bool isLeftWithoutRunning = rampPoints.LeftSide.StartingPointBot.DistanceTo(rampPoints.LeftSide.RampRunning) < tolerance;
            bool isRightWithoutRunning = rampPoints.RightSide.StartingPointBot.DistanceTo(rampPoints.RightSide.RampRunning) < tolerance;
            if (isLeftWithoutRunning | isRightWithoutRunning)
                return false;
            return isDifferent;
        }

        /// <summary>
        /// Checking that there is a difference between start and end elevation, auto ramp option
        /// </summary>
        /// <param name="uiapp">link to revit and more</param>
        /// <param name="rampPoints">The ramp points object</param>
        /// <param name="slopeRunning">The slope running</param>
        /// <returns>True if the ramp has a height and a running length</returns>
        public static bool CheckIfThereIsNoDifferenceBetweenStartEndElevation(UIApplication uiapp, RampPoints rampPoints, double slopeRunning)
        {
            // Auto variant of the same check. It returns true only when both sides have a
            // measurable rise and a run, again the reverse of what the name suggests.
            bool isDifferent = true;
            var tolerance = uiapp.Application.ShortCurveTolerance;
            bool isLeftSameElevation = Math.Abs(rampPoints.LeftSide.StartingPointTop.Z - rampPoints.LeftSide.StartingPointBot.Z) < tolerance;
            bool isRightSameElevation = Math.Abs(rampPoints.RightSide.StartingPointTop.Z - rampPoints.RightSide.StartingPointBot.Z) < tolerance;
            if (isLeftSameElevation | isRightSameElevation)
                return false;
            // The rise and running length are computed here exactly as SearchingOtherPointsForRamp
            // will compute them, but into locals, so the RampPoints object is not changed by this
            // check.
            double leftRunningElevation = (rampPoints.LeftSide.StartingPointTop - rampPoints.LeftSide.StartingPointBot).Z;
            double rightRunningElevation = (rampPoints.RightSide.StartingPointTop - rampPoints.RightSide.StartingPointBot).Z;
            double leftRunningLength = Math.Abs(leftRunningElevation / slopeRunning);
            double rightRunningLength = Math.Abs(rightRunningElevation / slopeRunning);
            // The prospective running point is the bottom start moved along the running vector by
            // the running length and shifted in Z by the rise. For example, a rise of 0.5 with
            // slope 0.08 gives a length of 6.25 along the vector.
            XYZ leftRampRunning = rampPoints.LeftSide.StartingPointBot + rampPoints.LeftSide.RampRunningVector * leftRunningLength;
            leftRampRunning = new XYZ(leftRampRunning.X, leftRampRunning.Y, leftRampRunning.Z + leftRunningElevation);
            XYZ rightRampRunning = rampPoints.RightSide.StartingPointBot + rampPoints.RightSide.RampRunningVector * rightRunningLength;
            rightRampRunning = new XYZ(rightRampRunning.X, rightRampRunning.Y, rightRampRunning.Z + rightRunningElevation);
            // Either side whose prospective running point falls within tolerance of its bottom
            // start makes the check fail.
            bool isLeftWithoutRunning = rampPoints.LeftSide.StartingPointBot.DistanceTo(leftRampRunning) < tolerance;
            bool isRightWithoutRunning = rampPoints.RightSide.StartingPointBot.DistanceTo(rightRampRunning) < tolerance;
            if (isLeftWithoutRunning | isRightWithoutRunning)
                return false;
            return isDifferent;
        }
    }
}
