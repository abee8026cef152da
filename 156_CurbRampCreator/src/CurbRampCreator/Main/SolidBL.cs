/*
 * Static Revit geometry helpers for building a curb ramp on a floor or roof host. One group of
 * methods reads the host's solid and keeps only edges and faces on its top surface, matching them
 * by the stable string form of their references. Another group builds tessellated solids from a
 * RampPoints set, picks top faces that touch the boundary spline between the two side flares, and
 * paints them. The rest drives the host's SlabShapeEditor, enabling it, drawing points and lifting
 * vertices onto solids. Many methods receive the host as an element-id string and call int.Parse
 * on it, which throws if the string is not an integer. The methods that edit the model open their
 * own transactions, so they must be called while no other transaction is open on the document.
 */
using Autodesk.Revit.DB;
using System.Linq;
using System;
using System.Collections.Generic;
using CurbRampCreator.Entities;
using CurbRampCreator.Common;
using Autodesk.Revit.UI;
using CurbRampCreator.PressKeyNS;

namespace CurbRampCreator.Main
{
    /// <summary>
    /// Solid class. Contains all the methods for working with solids
    /// </summary>
    public static class SolidBL
    {
        /// <summary>
        /// Method is used to match current picked boundary with one of the result boundaries that is segment between two extended points.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="pickedHostObject"></param>
        /// <param name="pickedSolid"></param>
        /// <param name="pickedEdge"></param>
        /// <returns></returns>
        public static Curve GetBoundaryEdgeForCurrentPickedEdge(Document doc, HostObject pickedHostObject, Solid pickedSolid, Curve pickedEdge)
        {
            // Pipeline: top-face boundary edges of the solid, then closed loops, then loops
            // flipped to one winding, then one flat curve list, and finally the segment that
            // matches the picked edge.
            Curve currentHostBoundary = null;
            // Only edges with exactly one adjacent face on the host's top surface come back, each
            // oriented along that top face (see GetBoundaryCurve).
            var edgesOnHostObject = FindBoundaryCurves(pickedHostObject, pickedSolid).ToList();
            var curveLoops = CurveLoopsBL.CreateCurveLoops(edgesOnHostObject).ToList();
            //We need to flip curve loops, so they could create correct boundary (clockwise or counter-clockwise), which later is used to find boundary segment
            CurveLoopsBL.FlipCurveLoops(doc, curveLoops);
            // Flattening happens after the flip, so every segment already runs in the loop
            // direction the matching step expects.
            var allCurvesFromCurveProfile = CurvesBL.GetAllBoundaryCurvesFromProfile(curveLoops);
            currentHostBoundary = CurvesBL.GetBoundaryForCurrentPoint(doc, pickedEdge, allCurvesFromCurveProfile);
            return currentHostBoundary;
        }

        /// <summary>
        /// Method is used to return edges not by face, but by edge loops
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="topFacesFromGeometry"></param>
        /// <returns></returns>
        public static List<(Face face, string representation)> GetEdgesByRepresentation(Document doc, List<Face> topFacesFromGeometry)
        {
            // Each entry pairs a face with the stable string of one of its edges, so callers can
            // match edges across separate geometry reads by string.
            List<(Face face, string representation)> edges = new List<(Face face, string representation)>();
            foreach (Face face in topFacesFromGeometry)
            {
                EdgeArrayArray edgeLoops = face.EdgeLoops;
                foreach (EdgeArray loop in edgeLoops)
                {
                    foreach (Edge edge in loop)
                    {
                        if (edges == null)
                        {
                            edges = new List<(Face face, string representation)>();
                        }
                        // The edge references exist only when the faces came from geometry read
                        // with ComputeReferences on, as GetSolidFromElement does when its flag is
                        // true.
                        edges.Add((face, edge.Reference.ConvertToStableRepresentation(doc)));
                    }
                }
            }
            // The same edge appears in the loops of both adjacent top faces. Grouping by stable
            // representation keeps only the first face listed for each edge.
            edges = edges.GroupBy(_ => _.representation).Select(_ => _.First()).ToList(); ;
            return edges;
        }

        /// <summary>
        /// Collects the tessellation points of every edge of the solid. Because adjacent edges
        /// share end vertices, each corner appears once for each edge that meets it; no duplicates
        /// are removed.
        /// </summary>
        public static List<XYZ> GetAllPointsFromSolid(Solid solid)
        {
            var result = new List<XYZ>();
            foreach (Edge edge in solid.Edges)
            {
                var edgeCurve = edge.AsCurve();
                // Tessellate includes both end points of the curve, so even a straight edge adds
                // two points.
                var pointsOnCurve = edgeCurve.Tessellate().ToList();
                result.AddRange(pointsOnCurve);
            }
            return result;
        }

        /// <summary>
        /// Method is used to find boundary curves of the solid that lie on the top faces of the host element
        /// </summary>
        /// <param name="hostObjectElement"></param>
        /// <param name="solid"></param>
        /// <returns></returns>
        public static IEnumerable<Curve> FindBoundaryCurves(HostObject hostObjectElement, Solid solid)
        {
            // The top faces' references are turned into stable strings and put in a HashSet, so
            // the test for each edge is a string lookup and does not compare Reference objects.
            var refsTopFaces = new HashSet<string>(HostObjectUtils.GetTopFaces(hostObjectElement)
                .Select(r => r.ConvertToStableRepresentation(hostObjectElement.Document)));

            // Each edge is tested against the set, null results are dropped, and ToList runs the
            // query once, so the method returns a materialized list and not a lazy sequence.
            IEnumerable<Curve> boundaries = solid.Edges.Cast<Edge>().ToList()
                .Select(edge => GetBoundaryCurve(hostObjectElement, edge, refsTopFaces)).Where(_ => _ != null).ToList();
            return boundaries;
        }

        /// <summary>
        /// Method is used to extract boundary curve from an edge, that is on top face of the host element
        /// </summary>
        /// <param name="hostObjectElement"></param>
        /// <param name="edge"></param>
        /// <param name="topFacesReferences"></param>
        /// <returns></returns>
        public static Curve GetBoundaryCurve(HostObject hostObjectElement, Edge edge, HashSet<string> topFacesReferences)
        {
            // Every solid edge has exactly two faces, at indices 0 and 1; the filter keeps those
            // whose reference string is one of the host's top faces.
            var topFaces = Enumerable.Range(0, 2).Select(f => edge.GetFace(f))
                .Where(f => topFacesReferences.Contains(f.Reference.ConvertToStableRepresentation(hostObjectElement.Document))).ToList();
            // The edge is kept only when exactly one of its faces is on top, which is the rim
            // between the top surface and a side face. With 0 (a side or bottom edge) or 2 (a
            // crease between two top faces) it returns null.
            if (topFaces.Count != 1)
            {
                return null;
            }

            // AsCurveFollowingFace gives the edge curve oriented the way the chosen top face's
            // loop runs, so the curves from one face chain end to start.
            Curve boundary = edge.AsCurveFollowingFace(topFaces.First());
            return boundary;
        }


        /// <summary>
        /// This method is used to get solids picked by user and then turned into shapes for searching points to delete
        /// </summary>
        /// <param name="uiapp"></param>
        /// <param name="dataFromSelection"></param>
        /// <param name="rampPoints"></param>
        /// <param name="edgeCurves"></param>
        /// <returns></returns>
        public static List<Solid> GetSolidForSearchingPointsToDelete(UIApplication uiapp, DataFromSelection dataFromSelection, RampPoints rampPoints, List<Curve> edgeCurves)
        {
            // Up to six tessellated shapes go into the list; a shape that fails to build is left
            // out, so callers must not assume a fixed count or order.
            var resultSolids = new List<Solid>();

            var hostElementId = int.Parse(dataFromSelection.PickedHostElement);
            var hostElement = uiapp.ActiveUIDocument.Document.GetElement(new ElementId(hostElementId));
            // The midpoint of the two bottom starting points lies on the host boundary line, and
            // the midpoint of the two RampRunning points lies on the running side; the vector
            // between them points from the running midpoint toward the boundary.
            var curveAcrossBoundary = Line.CreateBound(rampPoints.LeftSide.StartingPointBot, rampPoints.RightSide.StartingPointBot);
            var middlePoint = curveAcrossBoundary.Evaluate(0.5, true);
            var curveAcrossRampRunning = Line.CreateBound(rampPoints.LeftSide.RampRunning, rampPoints.RightSide.RampRunning);
            var middlePoint2 = curveAcrossRampRunning.Evaluate(0.5, true);
            var vectorFromHostBoundaryToRampRunning = (middlePoint - middlePoint2).Normalize();
            var maxWidthForBoundingBox = CurvesBL.GetMaxWidthOfCurves(uiapp, rampPoints, edgeCurves);
            // A scalar distance, not a vector: the widest edge curve plus 5 internal units. With a
            // width of 3, each bottom starting point is pushed 8 units outward along its own
            // RampRunning-to-StartingPointBot direction.
            var offsetVector = maxWidthForBoundingBox + 5;
            var VectorLeft = (rampPoints.LeftSide.StartingPointBot - rampPoints.LeftSide.RampRunning).Normalize();
            var VectorRight = (rampPoints.RightSide.StartingPointBot - rampPoints.RightSide.RampRunning).Normalize();
            var vectorLeft2 = rampPoints.LeftSide.SideFlareOnEdge - rampPoints.LeftSide.RampRunning;
            var startLowerLeftExtended = rampPoints.LeftSide.StartingPointBot + offsetVector * VectorLeft;
            // Mirrors RampRunning through the flare point: the result is the flare point plus the
            // flare-minus-running offset. For RampRunning (0,0,0) and flare (2,1,0) it gives
            // (4,2,0), twice as far from RampRunning as the flare.
            var startUpperLeftExtended = rampPoints.LeftSide.SideFlareOnEdge + vectorLeft2;
            var vectorRight2 = rampPoints.RightSide.SideFlareOnEdge - rampPoints.RightSide.RampRunning;
            var startLowerRightExtended = rampPoints.RightSide.StartingPointBot + offsetVector * VectorRight;
            var startUpperRightExtended = rampPoints.RightSide.SideFlareOnEdge + vectorRight2;
            // The apex of the outer fan, offsetVector past the boundary midpoint in the
            // running-to-boundary direction.
            var middlePoint3 = middlePoint + vectorFromHostBoundaryToRampRunning * offsetVector;

            //this is the first triangle
            Solid resultSolid3 = null;
            // Four triangles fan around middlePoint3, from the left extended point over both
            // starting points and the boundary midpoint to the right extended point. Together they
            // cover the strip beyond the boundary between the two starting points.
            var tsBuilderFirst = new TessellatedShapeBuilder();
            var triangleFirst = new TessellatedFace(new List<XYZ>(){rampPoints.LeftSide.StartingPointBot,
            startLowerLeftExtended,
            middlePoint3}, ElementId.InvalidElementId);
            var triangleSecond = new TessellatedFace(new List<XYZ>() { rampPoints.LeftSide.StartingPointBot,
            middlePoint3,
            middlePoint}, ElementId.InvalidElementId);
            var triangleThird = new TessellatedFace(new List<XYZ>() { middlePoint,
            middlePoint3,
            rampPoints.RightSide.StartingPointBot}, ElementId.InvalidElementId);

            var triangleFourth = new TessellatedFace(new List<XYZ>() { rampPoints.RightSide.StartingPointBot,
            middlePoint3,
            startLowerRightExtended}, ElementId.InvalidElementId);
            // OpenConnectedFaceSet(true) asks for a closed solid; with the AnyGeometry target the
            // builder may return an open sheet or mesh for these flat triangles, and Abort makes
            // it return nothing if it cannot produce any result.
            tsBuilderFirst.OpenConnectedFaceSet(true);
            tsBuilderFirst.AddFace(triangleFirst);
            tsBuilderFirst.AddFace(triangleSecond);
            tsBuilderFirst.AddFace(triangleThird);
            tsBuilderFirst.AddFace(triangleFourth);
            tsBuilderFirst.CloseConnectedFaceSet();
            tsBuilderFirst.Target = TessellatedShapeBuilderTarget.AnyGeometry;
            tsBuilderFirst.Fallback = TessellatedShapeBuilderFallback.Abort;
            tsBuilderFirst.Build();
            var tsResultFirst = tsBuilderFirst.GetBuildResult();
            // GetNumberOfFaceSets and Outcome are checked before reading a result; the "as Solid"
            // cast turns any result that is not a Solid into null, and the null check then leaves
            // the shape out of the list.
            if (tsResultFirst.GetNumberOfFaceSets() > 0)
            {
                var outcomeFirst = tsResultFirst.Outcome;
                if (outcomeFirst != TessellatedShapeBuilderOutcome.Nothing)
                {
                    resultSolid3 = tsResultFirst.GetGeometricalObjects().First() as Solid;
                }
            }
            if (resultSolid3 != null)
            {
                resultSolids.Add(resultSolid3);
            }


            Solid resultSolid4 = null;
            var tsBuilderSecond = new TessellatedShapeBuilder();
            // The two triangles (left start, left running, right running) and (right start, right
            // running, left start) split the quadrilateral between the two starting points and the
            // two running points along the left-start to right-running diagonal.
            var quadLeftRightZ = new TessellatedFace(new List<XYZ>() { rampPoints.LeftSide.StartingPointBot,
            rampPoints.LeftSide.RampRunning,
            rampPoints.RightSide.RampRunning}, ElementId.InvalidElementId);
            var quadRightLeftZ = new TessellatedFace(new List<XYZ>() { rampPoints.RightSide.StartingPointBot,
            rampPoints.RightSide.RampRunning,
            rampPoints.LeftSide.StartingPointBot}, ElementId.InvalidElementId);
            tsBuilderSecond.OpenConnectedFaceSet(true);
            tsBuilderSecond.AddFace(quadLeftRightZ);
            tsBuilderSecond.AddFace(quadRightLeftZ);
            tsBuilderSecond.CloseConnectedFaceSet();
            tsBuilderSecond.Target = TessellatedShapeBuilderTarget.AnyGeometry;
            tsBuilderSecond.Fallback = TessellatedShapeBuilderFallback.Abort;
            tsBuilderSecond.Build();
            var tsResultSecond = tsBuilderSecond.GetBuildResult();
            if (tsResultSecond.GetNumberOfFaceSets() > 0)
            {
                var outcomeSecond = tsResultSecond.Outcome;
                if (outcomeSecond != TessellatedShapeBuilderOutcome.Nothing)
                {
                    resultSolid4 = tsResultSecond.GetGeometricalObjects().First() as Solid;
                }
            }
            if (resultSolid4 != null)
            {
                resultSolids.Add(resultSolid4);
            }

            Solid resultSolid1 = null;
            var tsBuilderLeft = new TessellatedShapeBuilder();
            // The left flare triangle: bottom starting point, flare point on the edge and running
            // point.
            var firstLeftFace = new TessellatedFace(new List<XYZ>() { rampPoints.LeftSide.StartingPointBot,
            rampPoints.LeftSide.SideFlareOnEdge,
            rampPoints.LeftSide.RampRunning}, ElementId.InvalidElementId);
            tsBuilderLeft.OpenConnectedFaceSet(true);
            tsBuilderLeft.AddFace(firstLeftFace);
            tsBuilderLeft.CloseConnectedFaceSet();
            tsBuilderLeft.Target = TessellatedShapeBuilderTarget.AnyGeometry;
            tsBuilderLeft.Fallback = TessellatedShapeBuilderFallback.Abort;
            tsBuilderLeft.Build();
            var tsResultLeftFirst = tsBuilderLeft.GetBuildResult();
            if (tsResultLeftFirst.GetNumberOfFaceSets() > 0)
            {
                var outcomeSecond = tsResultLeftFirst.Outcome;
                if (outcomeSecond != TessellatedShapeBuilderOutcome.Nothing)
                {
                    resultSolid1 = tsResultLeftFirst.GetGeometricalObjects().First() as Solid;
                }
            }
            if (resultSolid1 != null)
            {
                resultSolids.Add(resultSolid1);
            }

            Solid resultLeftSecond = null;
            var tsBuilderLeft2 = new TessellatedShapeBuilder();
            // These two triangles split the quadrilateral left start, extended lower left,
            // extended upper left and left flare along the start-to-upper-extended diagonal,
            // widening the left side past the flare.
            var secondLeftFace = new TessellatedFace(new List<XYZ>() { rampPoints.LeftSide.StartingPointBot,
            startLowerLeftExtended,
            startUpperLeftExtended}, ElementId.InvalidElementId);
            var thirdLeftFace = new TessellatedFace(new List<XYZ>() { rampPoints.LeftSide.StartingPointBot,
            startUpperLeftExtended,
            rampPoints.LeftSide.SideFlareOnEdge}, ElementId.InvalidElementId);
            tsBuilderLeft2.OpenConnectedFaceSet(true);
            tsBuilderLeft2.AddFace(secondLeftFace);
            tsBuilderLeft2.AddFace(thirdLeftFace);
            tsBuilderLeft2.CloseConnectedFaceSet();
            tsBuilderLeft2.Target = TessellatedShapeBuilderTarget.AnyGeometry;
            tsBuilderLeft2.Fallback = TessellatedShapeBuilderFallback.Abort;
            tsBuilderLeft2.Build();
            var tsResultLeftSecond = tsBuilderLeft2.GetBuildResult();
            if (tsResultLeftSecond.GetNumberOfFaceSets() > 0)
            {
                var outcomeSecond = tsResultLeftSecond.Outcome;
                if (outcomeSecond != TessellatedShapeBuilderOutcome.Nothing)
                {
                    resultLeftSecond = tsResultLeftSecond.GetGeometricalObjects().First() as Solid;
                }
            }
            if (resultLeftSecond != null)
            {
                resultSolids.Add(resultLeftSecond);
            }


            Solid resultRightSecond = null;
            var tsBuilderRight2 = new TessellatedShapeBuilder();
            // The right flare triangle uses the same point order as the left one.
            var fourthLeftFace = new TessellatedFace(new List<XYZ>() { rampPoints.RightSide.StartingPointBot,
            rampPoints.RightSide.SideFlareOnEdge,
            rampPoints.RightSide.RampRunning}, ElementId.InvalidElementId);
            tsBuilderRight2.OpenConnectedFaceSet(true);
            tsBuilderRight2.AddFace(fourthLeftFace);
            tsBuilderRight2.CloseConnectedFaceSet();
            tsBuilderRight2.Target = TessellatedShapeBuilderTarget.AnyGeometry;
            tsBuilderRight2.Fallback = TessellatedShapeBuilderFallback.Abort;
            tsBuilderRight2.Build();
            var tsResultRightSecond = tsBuilderRight2.GetBuildResult();
            if (tsResultRightSecond.GetNumberOfFaceSets() > 0)
            {
                var outcomeSecond = tsResultRightSecond.Outcome;
                if (outcomeSecond != TessellatedShapeBuilderOutcome.Nothing)
                {
                    resultRightSecond = tsResultRightSecond.GetGeometricalObjects().First() as Solid;
                }
            }
            if (resultRightSecond != null)
            {
                resultSolids.Add(resultRightSecond);
            }

            Solid resultLeftThird = null;
            var tsBuilderLeft3 = new TessellatedShapeBuilder();
            // Right-side mirror of the extended left quadrilateral, built from the right extended
            // points.
            var fifthLeftFace = new TessellatedFace(new List<XYZ>() { rampPoints.RightSide.StartingPointBot,
            startLowerRightExtended,
            startUpperRightExtended}, ElementId.InvalidElementId);
            var sixthLeftFace = new TessellatedFace(new List<XYZ>() { rampPoints.RightSide.StartingPointBot,
            startUpperRightExtended,
            rampPoints.RightSide.SideFlareOnEdge}, ElementId.InvalidElementId);
            tsBuilderLeft3.OpenConnectedFaceSet(true);
            tsBuilderLeft3.AddFace(fifthLeftFace);
            tsBuilderLeft3.AddFace(sixthLeftFace);
            tsBuilderLeft3.CloseConnectedFaceSet();
            tsBuilderLeft3.Target = TessellatedShapeBuilderTarget.AnyGeometry;
            tsBuilderLeft3.Fallback = TessellatedShapeBuilderFallback.Abort;
            tsBuilderLeft3.Build();
            var tsResultLeftThird = tsBuilderLeft3.GetBuildResult();
            if (tsResultLeftThird.GetNumberOfFaceSets() > 0)
            {
                var outcomeSecond = tsResultLeftThird.Outcome;
                if (outcomeSecond != TessellatedShapeBuilderOutcome.Nothing)
                {
                    resultLeftThird = tsResultLeftThird.GetGeometricalObjects().First() as Solid;
                }
            }
            if (resultLeftThird != null)
            {
                resultSolids.Add(resultLeftThird);
            }

            return resultSolids;
        }

        /// <summary>
        /// Method is used to get faces that are located against ramp points (up and down ramp points for one side of the ramp)
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="dataFromSelection"></param>
        /// <param name="rampPoints"></param>
        /// <returns></returns>
        public static List<Face> GetFacesFromSolidForCurrentRampPoints(Document doc, DataFromSelection dataFromSelection, RampPoints rampPoints)
        {
            // Returns the host's top faces that touch the boundary spline between the two side
            // flares somewhere inside it, without spanning from one end of it to the other. The
            // result is empty if the host is not a HostObject, has no solid, or fails the top-face
            // check.
            var resultFaces = new List<Face>();
            var hostElementId = int.Parse(dataFromSelection.PickedHostElement);
            var hostElement = doc.GetElement(new ElementId(hostElementId));
            if (hostElement is HostObject)
            {
                // The part of the highlighted loop between the left and right flare points is
                // merged into one curve, so the projections below give a single normalized
                // parameter from 0 at the left flare to 1 at the right flare.
                var topCurvesFromCurveLoop = dataFromSelection.HighlightedLoop.GetSplineBetweenPoints(rampPoints.LeftSide.SideFlareOnEdge, rampPoints.RightSide.SideFlareOnEdge);
                var topCurveFromCurveLoop = CurvesBL.CombineAllCurvesToSpline(topCurvesFromCurveLoop);
                if (rampPoints.IsExtended)
                {
                    // For extended ramps the combined curve is passed through
                    // TempTrimBoundaryForTheSketchBoundary before the faces are tested against it.
                    topCurveFromCurveLoop = CurvesBL.TempTrimBoundaryForTheSketchBoundary(doc, hostElement, rampPoints, topCurveFromCurveLoop);
                }
                // References must be computed here; without them face.Reference could not be
                // turned into the strings used to pick out the top faces.
                var solid = SolidBL.GetSolidFromElement(doc, hostElement as HostObject, true);
                if (solid != null)
                {
                    var topFacesReferenceStrings = HostObjectUtils.GetTopFaces(hostElement as HostObject).Select(_ => _.ConvertToStableRepresentation(doc)).ToList();
                    if (topFacesReferenceStrings.CountIsSafe())
                    {
                        var faces = new List<Face>();
                        faces.AddRange(solid.Faces.Cast<Face>());
                        var topFaces = faces.Where(_ => topFacesReferenceStrings.Contains(_.Reference.ConvertToStableRepresentation(doc))).ToList();
                        foreach (Face face in topFaces)
                        {
                            // The flags are reset for each face. isStart marks the first endpoint
                            // found on the curve and isEnd the second; isUp, isDown and isSpline
                            // record whether a hit landed at parameter 0, at parameter 1 or in
                            // between.
                            bool isUp = false;
                            bool isDown = false;
                            bool isSpline = false;
                            bool isStart = false;
                            bool isEnd = false;
                            var edgeLoops = face.EdgeLoops;
                            foreach (EdgeArray edgeArray in edgeLoops)
                            {
                                foreach (Edge edge in edgeArray)
                                {
                                    var curveFromEdge = edge.AsCurve();
                                    var pt1 = curveFromEdge.GetEndPoint(0);
                                    var pt2 = curveFromEdge.GetEndPoint(1);
                                    // An endpoint counts as on the curve when its projection lies
                                    // within 0.0001 of it. Adjacent edges of a loop share
                                    // endpoints, so one vertex on the curve is met twice and
                                    // already sets isEnd.
                                    IntersectionResult result = topCurveFromCurveLoop.Project(pt1);
                                    if (result.Distance < 0.0001)
                                    {
                                        if (isStart)
                                        {
                                            isEnd = true;
                                        }
                                        else
                                        {
                                            isStart = true;
                                        }
                                        // The normalized parameter is compared to 0 and 1 with the
                                        // same 0.0001 tolerance to tell a hit at either end of the
                                        // curve from one inside it.
                                        if (topCurveFromCurveLoop.ComputeNormalizedParameter(result.Parameter) < 0.0001)
                                        {
                                            isUp = true;
                                        }
                                        else if (1.0 - topCurveFromCurveLoop.ComputeNormalizedParameter(result.Parameter) < 0.0001)
                                        {
                                            isDown = true;
                                        }
                                        else
                                        {
                                            isSpline = true;
                                        }
                                    }
                                    // The second endpoint goes through the same classification as
                                    // the first.
                                    IntersectionResult result2 = topCurveFromCurveLoop.Project(pt2);
                                    if (result2.Distance < 0.0001)
                                    {
                                        if (isStart)
                                        {
                                            isEnd = true;
                                        }
                                        else
                                        {
                                            isStart = true;
                                        }
                                        if (topCurveFromCurveLoop.ComputeNormalizedParameter(result2.Parameter) < 0.0001)
                                        {
                                            isUp = true;
                                        }
                                        else if (1.0 - topCurveFromCurveLoop.ComputeNormalizedParameter(result2.Parameter) < 0.0001)
                                        {
                                            isDown = true;
                                        }
                                        else
                                        {
                                            isSpline = true;
                                        }
                                    }
                                }
                            }
                            // A face qualifies when it touched the curve at least twice, at least
                            // once strictly inside it, and not at both ends. For example, a face
                            // whose edge lies along the middle of the spline gives two interior
                            // hits and is kept; a face reaching from parameter 0 to 1 sets isUp
                            // and isDown and is dropped.
                            if (((isEnd && !(isUp && isDown)) && isSpline))
                            {
                                resultFaces.Add(face);
                            }
                        }
                    }
                }
            }
            return resultFaces;
        }

        /// <summary>
        /// Method is used to get solid from host element
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="hostElement"></param>
        /// <param name="computeReference"></param>
        /// <returns></returns>
        public static Solid GetSolidFromElement(Document doc, Element hostElement, bool computeReference)
        {
            // With the flag off, default Options are used, and the element's faces and edges carry
            // no references.
            var options = new Options();
            if (computeReference)
            {
                // References make stable representations possible, IncludeNonVisibleObjects also
                // returns hidden geometry, and setting View reads the geometry as it appears in
                // the active view.
                options.ComputeReferences = true;
                options.IncludeNonVisibleObjects = true;
                options.View = doc.ActiveView;
            }
            // Only the first top-level Solid is returned; GeometryInstance entries are not
            // expanded, and the result is null if there is no such Solid.
            var solid = (hostElement.get_Geometry(options)).FirstOrDefault(_ => _ is Solid) as Solid;
            return solid;
        }

        /// <summary>
        /// Method return list of the list of the points for each face from ramp points
        /// </summary>
        public static List<List<XYZ>> GetListOfPointsForEveryFaceFromRampPoints(RampPoints rampPoints)
        {
            // Three point lists in the order left triangle, middle quadrilateral, right triangle;
            // the quadrilateral's points go left start, left running, right running, right start,
            // so they trace its outline without crossing.
            var finalList = new List<List<XYZ>>();
            var firstFace = new List<XYZ>();
            firstFace.Add(rampPoints.LeftSide.SideFlareOnEdge); //PT1
            firstFace.Add(rampPoints.LeftSide.StartingPointBot); //PT2
            firstFace.Add(rampPoints.LeftSide.RampRunning); //PT3
            finalList.Add(firstFace);

            var secondFace = new List<XYZ>();
            secondFace.Add(rampPoints.LeftSide.StartingPointBot); //PT2
            secondFace.Add(rampPoints.LeftSide.RampRunning); //PT3
            secondFace.Add(rampPoints.RightSide.RampRunning); //PT$
            secondFace.Add(rampPoints.RightSide.StartingPointBot); //PT4
            finalList.Add(secondFace);

            var thirdFace = new List<XYZ>();
            thirdFace.Add(rampPoints.RightSide.SideFlareOnEdge); //PT5
            thirdFace.Add(rampPoints.RightSide.StartingPointBot); //PT4
            thirdFace.Add(rampPoints.RightSide.RampRunning); //PT3
            finalList.Add(thirdFace);

            return finalList;
        }

        /// <summary>
        /// Method is used to paint entire face in chosen solid with selected in the previous page of the Toolkit material.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="pickedHostElement"></param>
        /// <param name="solidFaces"></param>
        /// <param name="materialId"></param>
        public static void PaintFacesWithMaterial(Document doc, string pickedHostElement, List<Face> solidFaces, ElementId materialId)
        {
            var hostElementId = int.Parse(pickedHostElement);
            var hostObjElementId = new ElementId(hostElementId);
            // Paint runs inside its own transaction. If a Paint call throws, disposing the
            // started, uncommitted transaction rolls back every face painted so far.
            using (Transaction tr = new Transaction(doc))
            {
                tr.Start("Paint Face");
                foreach (Face face in solidFaces)
                {
                    // Each face must belong to the element with this id, since Document.Paint
                    // applies the material to that element's face.
                    doc.Paint(hostObjElementId, face, materialId);
                }
                tr.Commit();
            }
        }

        /// <summary>
        /// Method is used to delete manually picked point from the floor's sketch
        /// </summary>
        /// <param name="uiapp"></param>
        /// <param name="position"></param>
        /// <param name="dataFromSelection"></param>
        public static void DeletePointFromSketch(UIApplication uiapp, XYZ position, DataFromSelection dataFromSelection)
        {
            var doc = uiapp.ActiveUIDocument.Document;
            var hostElementId = int.Parse(dataFromSelection.PickedHostElement);
            var hostObjElementId = new ElementId(hostElementId);
            var hostElement = doc.GetElement(hostObjElementId);
            // The class filter limits the dependent elements to Sketch objects; First throws if
            // the host has none.
            var eleCurveFilter = new ElementClassFilter(typeof(Sketch));
            var dependentSketchId = hostElement.GetDependentElements(eleCurveFilter).First();
            var floorSketch = doc.GetElement(dependentSketchId) as Sketch;
            var curveArrArr = floorSketch.Profile;
        }

        /// <summary>
        /// Method is used to get max Elevation of bounding box for all solids
        /// </summary>
        /// <param name="solids"></param>
        /// <returns></returns>
        public static double GetMaxElevationForAllSolids(List<Solid> solids)
        {
            // The solids list must hold at least one solid, because First throws on an empty list.
            // The maximum is seeded from the first box, so the result is correct even when every
            // top Z is negative.
            double result = 0;
            result = solids.First().GetBoundingBox().Max.Z;
            foreach (Solid solid in solids)
            {
                var boundingBox = solid.GetBoundingBox();
                if (boundingBox.Max.Z > result)
                {
                    result = boundingBox.Max.Z;
                }
            }
            return result;
        }

        /// <summary>
        /// Method is used to delete point from host element
        /// </summary>
        /// <param name="document"></param>
        /// <param name="el"></param>
        /// <param name="vertexItem"></param>
        public static void DeletePointInHostElement(Document document, Element el, SlabShapeVertex vertexItem)
        {
            GetSlabShapeEditorFromPickedElement(document, el, false);
        }

        /// <summary>
        /// Method is used to interpolate edge of the existing ramp, after it was changed. Edge will be landed onto the curve, that was entered on the sketch or in the middle between starting and endpoints.
        /// </summary>
        /// <param name="uiapp"></param>
        /// <param name="dataFromSelection"></param>
        /// <param name="solids"></param>
        /// <param name="edgeCurves"></param>
        /// <param name="allSketchCurves"></param>
        /// <param name="runningLength"></param>
        /// <returns>Bool result</returns>
        public static bool InterpolateEdgeOfRamp(UIApplication uiapp, DataFromSelection dataFromSelection, List<Solid> solids, List<Curve> edgeCurves, List<Curve> allSketchCurves, double runningLength)
        {
            // Two phases: first, points along the edge curves are drawn as new shape vertices;
            // then vertices without modified sub-elements are moved vertically to the first solid
            // face found under or over them.
            Transaction tr;
            var successfulTransaction = false;
            var doc = uiapp.ActiveUIDocument.Document;

            var hostElementId = int.Parse(dataFromSelection.PickedHostElement);
            var hostObjElementId = new ElementId(hostElementId);
            var hostElement = uiapp.ActiveUIDocument.Document.GetElement(hostObjElementId);
            // Bounding box with a null view is the element's model extent, and it sets the
            // vertical reach of the probe lines used below.
            var hostObjectRangeZ = hostElement.get_BoundingBox(null);
            // The probe lines run from 10 units above the box top down to 10 units below the box
            // bottom, so they pass through every solid face that lies within the host's vertical
            // range plus that margin.
            var highestBBZ = hostObjectRangeZ.Min.Z - 10;
            var lowestBBZ = hostObjectRangeZ.Max.Z + 10;
            var slabShapeEditor1 = SolidBL.GetSlabShapeEditorFromPickedElement(doc, dataFromSelection.PickedHostElement, false);
            // Positions of vertices that already have modified sub-elements; candidate points
            // matching them are not drawn again.
            var slabShapeVertices = slabShapeEditor1.SlabShapeVertices.Cast<SlabShapeVertex>().Where(_ => _.HasModifiedSubElements).ToList();
            var edgeCurvesPoints = edgeCurves.SelectMany(_ => _.Tessellate()).ToList();
            // Each tessellated edge point keeps its X and Y, and runningLength is used as its Z
            // coordinate.
            var edgeCurvesFiltered = edgeCurvesPoints.Select(_ => new XYZ(_.X, _.Y, runningLength)).ToList();
            var currentPoints = slabShapeVertices.Select(_ => _.Position).ToList();
            // ExceptWithTolerance removes candidates that match an existing position at a
            // tolerance of 0.001.
            var edgeCurvesToExcept = edgeCurvesFiltered.ExceptWithTolerance(currentPoints, 0.001).ToList();


            tr = new Transaction(doc);
            try
            {
                tr.Start("placePoint");
                foreach (XYZ point in edgeCurvesToExcept)
                {
                    slabShapeEditor1.DrawPoint(point);
                }
                // After the points are drawn, the transaction commits only if the editor reports
                // itself enabled; otherwise it is rolled back, and SetClearAfterRollback discards
                // any failures raised during it.
                if (slabShapeEditor1.IsEnabled)
                {
                    tr.Commit();
                }
                else
                {
                    var failureOptions = tr.GetFailureHandlingOptions();
                    failureOptions = failureOptions.SetClearAfterRollback(true);
                    tr.RollBack(failureOptions);
                }
                successfulTransaction = tr.GetStatus() != TransactionStatus.Committed;
            }
            finally
            {
                // Disposing in finally also rolls back a started transaction that was neither
                // committed nor rolled back, for example when DrawPoint throws.
                tr.Dispose();
            }

            if (!successfulTransaction)
            {

                // The editor is fetched again after the first transaction so that its vertex list
                // includes the points just drawn.
                slabShapeEditor1 = SolidBL.GetSlabShapeEditorFromPickedElement(doc, dataFromSelection.PickedHostElement, false);
                var slabShapeVertices2 = slabShapeEditor1.SlabShapeVertices.Cast<SlabShapeVertex>().Where(_ => !_.HasModifiedSubElements).ToList();
                tr = new Transaction(doc);
                try
                {
                    tr.Start("resizePoint");
                    foreach (SlabShapeVertex item in slabShapeVertices2)
                    {
                        foreach (Solid solid in solids)
                        {
                            bool onFace = false;
                            foreach (Face face in solid.Faces)
                            {
                                var pt3 = item.Position;
                                // A vertical line through the vertex's XY position, long enough to
                                // cross any face within the host's vertical range plus margin.
                                var line = Line.CreateBound(new XYZ(pt3.X, pt3.Y, lowestBBZ), new XYZ(pt3.X, pt3.Y, highestBBZ));
                                IntersectionResultArray resultArray_face = null;
                                SetComparisonResult result_face = face.Intersect(line, out resultArray_face);

                                // Disjoint and the Empty results mean no crossing; any other
                                // SetComparisonResult is treated as a hit, and the intersection
                                // array is still checked for content before it is read.
                                bool checkResult = result_face != SetComparisonResult.Disjoint && result_face != SetComparisonResult.LeftEmpty && result_face != SetComparisonResult.RightEmpty && result_face != SetComparisonResult.BothEmpty;
                                if (checkResult)
                                {
                                    if (resultArray_face != null)
                                    {
                                        if (resultArray_face.Size > 0)
                                        {
                                            var intResult = resultArray_face[0];
                                            var xyzPoint = intResult.XYZPoint;
                                            // ModifySubElement takes an offset from the host, so
                                            // the absolute hit Z minus the host elevation is
                                            // passed. For a hit at Z 12.5 on a host at elevation
                                            // 10 the vertex gets 2.5.
                                            var newZ = xyzPoint.Z - dataFromSelection.HostObjectElevation;
                                            slabShapeEditor1.ModifySubElement(item, newZ);
                                            onFace = true;
                                            // Only the first intersection of the first hit face is
                                            // used: this break leaves the face loop, and onFace
                                            // then leaves the solid loop. A vertex that hits no
                                            // solid keeps its height.
                                            break;
                                        }
                                    }
                                }
                            }
                            if (onFace)
                            {
                                break;
                            }
                        }
                    }
                    tr.Commit();
                }
                finally
                {
                    tr.Dispose();
                }
            }

            return successfulTransaction;
        }

        /// <summary>
        /// Method is used to initialize slab shape editor.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="pickedHostElement"></param>
        /// <param name="initializeShapeEditor"></param>
        /// <returns></returns>
        public static SlabShapeEditor GetSlabShapeEditorFromPickedElement(Document doc, string pickedHostElement, bool initializeShapeEditor)
        {
            // Returns null when the element is neither a Floor nor a RoofBase. With
            // initializeShapeEditor true, the editor may be enabled first in a separate
            // transaction.
            var sssEditor = default(SlabShapeEditor);
            var hostElementId = int.Parse(pickedHostElement);
            var hostObjElementId = new ElementId(hostElementId);
            var pickedElement = doc.GetElement(hostObjElementId);
            if (initializeShapeEditor)
            {
                InitializeSlabShapeEditorIfNot(pickedElement);
            }
            if (pickedElement is Floor)
            {
                var floor = pickedElement as Floor;
                sssEditor = floor.SlabShapeEditor;
            }
            else if (pickedElement is RoofBase)
            {
                var floor = pickedElement as RoofBase;
                sssEditor = floor.SlabShapeEditor;
            }
            return sssEditor;
        }

        /// <summary>
        /// Methos is used to initialize slab shape editor after getting the instance of SlabShapeEditor
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="pickedElement"></param>
        /// <param name="initializeShapeEditor"></param>
        /// <returns></returns>
        public static SlabShapeEditor GetSlabShapeEditorFromPickedElement(Document doc, Element pickedElement, bool initializeShapeEditor)
        {
            // Same as the string overload, but for an element already resolved, so no id parsing
            // or document lookup happens.
            var sssEditor = default(SlabShapeEditor);
            if (initializeShapeEditor)
            {
                InitializeSlabShapeEditorIfNot(pickedElement);
            }
            if (pickedElement is Floor)
            {
                var floor = pickedElement as Floor;
                sssEditor = floor.SlabShapeEditor;
            }
            else if (pickedElement is RoofBase)
            {
                var floor = pickedElement as RoofBase;
                sssEditor = floor.SlabShapeEditor;
            }
            return sssEditor;
        }

        /// <summary>
        /// Method is used to enable the SlabShapeEditor of an element whose SlabShapeVertices don't have the points. Method uses its own transaction.
        /// </summary>
        /// <param name="pickedElement"></param>
        private static void InitializeSlabShapeEditorIfNot(Element pickedElement)
        {
            // The element must be a Floor or a RoofBase; for any other element the editor stays
            // null and reading its vertices below throws.
            var slabShapeEditor = default(SlabShapeEditor);
            if (pickedElement is Floor)
            {
                var floor = pickedElement as Floor;
                slabShapeEditor = floor.SlabShapeEditor;
            }
            else if (pickedElement is RoofBase)
            {
                var floor = pickedElement as RoofBase;
                slabShapeEditor = floor.SlabShapeEditor;
            }
            var slabShapeEditorVertices = slabShapeEditor.SlabShapeVertices.Cast<SlabShapeVertex>().Where(_ => !_.HasModifiedSubElements)
                    .ToList();
            // The editor is enabled only when the list of unmodified vertices fails CountIsSafe;
            // otherwise the method makes no change.
            var result = slabShapeEditorVertices.CountIsSafe();
            if (!result)
            {
                // Enable changes the model, so it runs in its own transaction named
                // "drawingShape"; this must not be called while another transaction is open, and
                // the finally block rolls back a transaction that did not commit.
                var tr = new Transaction(pickedElement.Document, "drawingShape");
                try
                {
                    tr.Start();
                    slabShapeEditor.Enable();
                    WindowHandler.CancelSelection();
                    tr.Commit();
                }
                finally
                {
                    tr.Dispose();
                }
            }
        }
    }
}
