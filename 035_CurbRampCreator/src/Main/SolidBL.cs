/*
 * Turns a picked floor or roof into the geometry a curb ramp edit needs, then reshapes the host.
 * Top-face edges are found by matching stable reference strings against
 * HostObjectUtils.GetTopFaces, and those edges feed the boundary lookup and the choice of faces to
 * paint. GetSolidForSearchingPointsToDelete builds up to six tessellated pieces from the ramp's
 * corner points. InterpolateEdgeOfRamp then adds shape points along the edge curves in one
 * transaction and, only if that transaction is not rolled back, moves editable vertices onto the
 * first piece a vertical probe hits. Shape editors come from GetSlabShapeEditorFromPickedElement,
 * which handles Floor and RoofBase, and sketch edits run in SketchEditScope with a shared failure
 * preprocessor.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurbRampCreator.Common;
using CurbRampCreator.Entities;
using CurbRampCreator.FailureHandling;
using CurbRampCreator.PressKeyNS;
using CurbRampCreator.Resources;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CurbRampCreator.Main
{
    /// <summary>
    /// Stateless helpers: every method takes the document or element it works on. Callers own the
    /// transactions, except where a method opens its own for painting, sketch edits, drawing shape
    /// points or enabling the shape editor.
    /// </summary>
    public static class SolidBL
    {
        /// <summary>
        /// Method for detecting boundary edges for an ePoint location
        /// </summary>
        public static Curve GetBoundaryEdgeForCurrentPickedEdge(Document doc, HostObject pickedHostObject,Solid pickedSolid, Curve pickedEdge)
        {
            // The picked host's top-face boundary curves are joined into loops, the loops are
            // flipped against the document, flattened back into one curve list, and that list is
            // searched for the boundary matching pickedEdge; each step needs the previous step's
            // output, so the order is fixed.
            Curve pointBoundaryEdge = null;
            var boundaryCurves = FindBoundaryCurves(pickedHostObject,pickedSolid).ToList();
            var profile = CurveLoopsBL.CreateCurveLoops(boundaryCurves).ToList();
            CurveLoopsBL.FlipCurveLoops(doc, profile);
            var listOfCurves = CurvesBL.GetAllBoundaryCurvesFromProfile(profile);
            pointBoundaryEdge = CurvesBL.GetBoundaryForCurrentPoint(doc,pickedEdge,listOfCurves);
            return pointBoundaryEdge;
        }


        /// <summary>
        /// Method for getting edges by representation
        /// </summary>
        public static List<(Face, string)> GetEdgesByRepresentation(Document doc, List<Face> topFacesFromGeometry)
        {
            // For every edge in every loop of each face, a (face, stable reference string) pair is
            // recorded; the string comes from the edge's Reference, so the faces must come from
            // geometry read with ComputeReferences set, as GetSolidFromElement does when asked.
            List<(Face, string)> listWithEdgesByRepr = new List<(Face, string)>();
            foreach (var face in topFacesFromGeometry)
            {
                var topEdges = face.EdgeLoops;
                foreach (EdgeArray item in topEdges)
                {
                    // each faceLoop are points for every geometry detail
                    foreach (Edge itemEdge in item)
                    {
                        if(listWithEdgesByRepr == null)
                        {
                            listWithEdgesByRepr = new List<(Face, string)>();
                        }
                        listWithEdgesByRepr.Add((face, itemEdge.Reference.ConvertToStableRepresentation(doc)));
                    }
                }
            }
            // Keeps the first pair for each reference string, so an edge bordering two of the
            // given faces is listed once, under whichever face came earlier in
            // topFacesFromGeometry. Example: faces A then B sharing edge e yield (A, e) only.
            listWithEdgesByRepr = listWithEdgesByRepr.GroupBy(x => x.Item2).Select(x => x.First()).ToList();
            return listWithEdgesByRepr;
        }

        /// <summary>
        /// Method for getting list of points for solid
        /// </summary>
        public static List<XYZ> GetAllPointsFromSolid(Solid solid)
        {
            // Points come from tessellating each edge in turn, so a vertex where several edges
            // meet appears once per edge; the list is not deduplicated, and a solid with no edges
            // gives an empty list.
            List<XYZ> points = new List<XYZ>();
            foreach (var item in solid.Edges)
            {
                var curve = ((Edge)item).AsCurve();
                var curvePoints = curve.Tessellate().ToList();
                points.AddRange(curvePoints);
            }
            return points;
        }


        /// <summary>
        /// Method for finding boundary curves
        /// </summary>
        public static IEnumerable<Curve> FindBoundaryCurves(HostObject hostObjectElement,Solid solid)
        {
            var hostObject = hostObjectElement;
            // Top faces are compared by their stable representation strings rather than by
            // Reference objects, and the HashSet keeps each lookup in GetBoundaryCurve cheap.
            var topFaceRefsOfHost = new HashSet<string>(HostObjectUtils.GetTopFaces(hostObject).Select(r => r.ConvertToStableRepresentation(hostObject.Document)));

            // Every edge of the solid is tested; edges without exactly one top face beside them
            // come back null and are dropped, so the result holds only edges on the outline of the
            // top surface.
            List<Curve> boundaryCurves = solid.Edges.Cast<Edge>().ToList().Select(edge => SolidBL.GetBoundaryCurve(hostObjectElement,edge, topFaceRefsOfHost)).Where(x => x != null).ToList();
            IEnumerable<Curve> boundaryCurvesEnumerable = boundaryCurves;
            return boundaryCurvesEnumerable;
        }

        /// <summary>
        /// Method for getting boundary curve
        /// </summary>
        public static Curve GetBoundaryCurve(HostObject hostObjectElement, Edge edge, HashSet<string> topFacesReferences)
        {
            // An edge has two faces, indices 0 and 1; only those whose reference string is among
            // the host's top faces are kept.
            var adjacentFaces = Enumerable.Range(0, 2).Select(index => edge.GetFace(index)).Where(face => topFacesReferences.Contains(face.Reference.ConvertToStableRepresentation(hostObjectElement.Document))).ToList();
            // No top neighbour means the edge is not on the top; two mean it lies between two top
            // faces, inside the surface. Either way it is not a boundary.
            if (adjacentFaces.Count != 1)
            {
                return null;
            }
            // The curve is oriented to follow the single top face's loop, so consecutive boundary
            // curves run in a consistent direction for the loop building in
            // GetBoundaryEdgeForCurrentPickedEdge.
            return edge.AsCurveFollowingFace(adjacentFaces.First());
        }


        /// <summary>
        /// Method for creating solids
        /// </summary>
        public static List<Solid> GetSolidForSearchingPointsToDelete(UIApplication uiapp, DataFromSelection dataFromSelection,
            RampPoints rampPoints, List<Curve> edgeCurves )
        {
            List<Solid> solids = new List<Solid>();

            var hostEl = uiapp.ActiveUIDocument.Document.GetElement(ElementId.Parse(dataFromSelection.PickedHostElement));


            // base counterpart processing
            Line lineCounterpart = Line.CreateBound(rampPoints.LeftSide.StartingPointBot, rampPoints.RightSide.StartingPointBot);
            // counterPoint is the midpoint of the two bottom starting points and runningPoint the
            // midpoint of the two RampRunning points; runningDir points from the second to the
            // first, away from the running side. Example: starts (0,0,0) and (4,0,0) with running
            // points (0,-3,0) and (4,-3,0) give counterPoint (2,0,0), runningPoint (2,-3,0),
            // runningDir (0,1,0).
            var counterPoint = lineCounterpart.Evaluate(0.5, true);

            // base running length processing
            Line lineRunning = Line.CreateBound(rampPoints.LeftSide.RampRunning, rampPoints.RightSide.RampRunning);
            var runningPoint = lineRunning.Evaluate(0.5, true);

            XYZ runningDir = (counterPoint - runningPoint).Normalize();

            var maxWidth = CurvesBL.GetMaxWidthOfCurves(uiapp,rampPoints, edgeCurves);
            // The reach is the widest edge curve span plus 5 model units; with maxWidth 3 every
            // extended point below lies 8 units out.
            var runningLength = maxWidth + 5;
            // Unit vectors from each RampRunning point toward its StartingPointBot; the extended
            // corner points continue past the starting points along them.
            XYZ leftPointRunning = (rampPoints.LeftSide.StartingPointBot - rampPoints.LeftSide.RampRunning).Normalize();
            XYZ rightPointRunning = (rampPoints.RightSide.StartingPointBot - rampPoints.RightSide.RampRunning).Normalize();

            XYZ dirLeftCorner = rampPoints.LeftSide.SideFlareOnEdge - rampPoints.LeftSide.RampRunning;

            XYZ triangleLeftMore = rampPoints.LeftSide.StartingPointBot + runningLength * leftPointRunning;
            // Adding the corner direction back onto SideFlareOnEdge gives 2·SideFlareOnEdge −
            // RampRunning, the running point mirrored through the flare point. Example:
            // RampRunning (0,0,0) and SideFlareOnEdge (2,1,0) give (4,2,0).
            XYZ triangleLeftNon = rampPoints.LeftSide.SideFlareOnEdge + dirLeftCorner; // running length on height

            XYZ dirRightCorner = rampPoints.RightSide.SideFlareOnEdge - rampPoints.RightSide.RampRunning;
            XYZ triangleRightMore = rampPoints.RightSide.StartingPointBot + runningLength * rightPointRunning;
            XYZ triangleRightNon = rampPoints.RightSide.SideFlareOnEdge + dirRightCorner; // running length on height

            // The far apex shared by all four faces of the first piece: counterPoint pushed
            // runningLength along runningDir. With the example above and runningLength 8 it is
            // (2,8,0).
            XYZ moreCounterPointForCombine = counterPoint + runningDir * runningLength;


            Solid solidLeftTr = null;
            // Each piece uses its own open face set. With any geometry as the target and Mesh as the
            // fallback, a result may still be a Mesh, which the "as Solid" cast turns into null.
            TessellatedShapeBuilder builder = new TessellatedShapeBuilder();
            // First piece: a fan of four triangles from the left start point through counterPoint
            // to the right start point, all meeting at the far apex, covering the strip beyond the
            // starting line. Passing true declares the face set as meant to form a solid.
            builder.OpenConnectedFaceSet(true);
            TessellatedFace faceLeftTr = new TessellatedFace(new List<XYZ>()
                    {
                        rampPoints.LeftSide.StartingPointBot,
                        triangleLeftMore,
                        moreCounterPointForCombine
                    }, ElementId.InvalidElementId);
            TessellatedFace faceRightTr = new TessellatedFace(new List<XYZ>()
                    {
                        rampPoints.LeftSide.StartingPointBot,
                         moreCounterPointForCombine,
                        counterPoint
                    }, ElementId.InvalidElementId);

            TessellatedFace faceMiddle2 = new TessellatedFace(new List<XYZ>()
                    {
                        counterPoint,
                        moreCounterPointForCombine,
                        rampPoints.RightSide.StartingPointBot
                    }, ElementId.InvalidElementId);
            TessellatedFace faceRightTr2 = new TessellatedFace(new List<XYZ>()
                    {
                        rampPoints.RightSide.StartingPointBot,
                        moreCounterPointForCombine,
                        triangleRightMore
                    }, ElementId.InvalidElementId);

            builder.AddFace(faceLeftTr);
            builder.AddFace(faceRightTr);
            builder.AddFace(faceMiddle2);
            builder.AddFace(faceRightTr2);

            builder.CloseConnectedFaceSet();

            builder.Target = TessellatedShapeBuilderTarget.AnyGeometry;
            builder.Fallback = TessellatedShapeBuilderFallback.Mesh;
            builder.Build();
            var result = builder.GetBuildResult();
            // The first geometric object is taken only when a face set was built and the outcome
            // is not Nothing; otherwise the piece stays null and is left out, so the returned list
            // can hold fewer than six solids.
            if (result.GetNumberOfFaceSets() > 0)
            {
                var outcome = result.Outcome;
                if (outcome != TessellatedShapeBuilderOutcome.Nothing)
                {
                    solidLeftTr = result.GetGeometricalObjects().First() as Solid;
                }
            }
            if (solidLeftTr != null)
            {
                solids.Add(solidLeftTr);
            }


            // base running length
            Solid baseFaceRunning = null;
            // Second piece: the running area between the starting line and the running line, as
            // two triangles sharing the edge from the left start point to the right running point.
            TessellatedShapeBuilder builder2 = new TessellatedShapeBuilder();
            TessellatedFace face = new TessellatedFace(new List<XYZ>()
                    {
                         rampPoints.LeftSide.StartingPointBot,
                        rampPoints.LeftSide.RampRunning,
                        rampPoints.RightSide.RampRunning,
                    }, ElementId.InvalidElementId);

            TessellatedFace face2 = new TessellatedFace(new List<XYZ>()
                    {
                        rampPoints.RightSide.StartingPointBot,
                        rampPoints.RightSide.RampRunning,
                        rampPoints.LeftSide.StartingPointBot
                    }, ElementId.InvalidElementId);

            builder2.OpenConnectedFaceSet(true);
            builder2.AddFace(face);
            builder2.AddFace(face2);
            builder2.CloseConnectedFaceSet();

            builder2.Target = TessellatedShapeBuilderTarget.AnyGeometry;
            builder2.Fallback = TessellatedShapeBuilderFallback.Mesh;
            builder2.Build();
            var result2 = builder2.GetBuildResult();
            if (result2.GetNumberOfFaceSets() > 0)
            {
                var outcome = result2.Outcome;
                if (outcome != TessellatedShapeBuilderOutcome.Nothing)
                {
                    baseFaceRunning = result2.GetGeometricalObjects().First() as Solid;
                }
            }
            if (baseFaceRunning != null)
            {
                solids.Add(baseFaceRunning);
            }

            // left flare
            Solid leftFlareSolid = null;
            // Third piece: one triangle joining the left start point, the left flare point and the
            // left running point.
            TessellatedShapeBuilder builder3 = new TessellatedShapeBuilder();
            TessellatedFace faceLeftBase1 = new TessellatedFace(new List<XYZ>()
                    {
                        rampPoints.LeftSide.StartingPointBot,
                        rampPoints.LeftSide.SideFlareOnEdge,
                        rampPoints.LeftSide.RampRunning
                    }, ElementId.InvalidElementId);
            builder3.OpenConnectedFaceSet(true);
            builder3.AddFace(faceLeftBase1);
            builder3.CloseConnectedFaceSet();

            builder3.Target = TessellatedShapeBuilderTarget.AnyGeometry;
            builder3.Fallback = TessellatedShapeBuilderFallback.Mesh;
            builder3.Build();
            var result3 = builder3.GetBuildResult();
            if (result3.GetNumberOfFaceSets() > 0)
            {
                var outcome = result3.Outcome;
                if (outcome != TessellatedShapeBuilderOutcome.Nothing)
                {
                    leftFlareSolid = result3.GetGeometricalObjects().First() as Solid;
                }
            }
            if (leftFlareSolid != null)
            {
                solids.Add(leftFlareSolid);
            }



            // left top flare
            Solid topLeftFlareCornerSolid = null;
            // Fourth piece: two triangles on the left corner, from the left start point through
            // the extended point and the mirrored flare point, back to the flare point.
            TessellatedShapeBuilder builder4 = new TessellatedShapeBuilder();
            TessellatedFace faceLeftTopCorner1 = new TessellatedFace(new List<XYZ>()
                    {
                        rampPoints.LeftSide.StartingPointBot,
                        triangleLeftMore,
                        triangleLeftNon
                    }, ElementId.InvalidElementId);
            TessellatedFace faceLeftTopCorner2 = new TessellatedFace(new List<XYZ>()
                    {
                        rampPoints.LeftSide.StartingPointBot,
                        triangleLeftNon,
                        rampPoints.LeftSide.SideFlareOnEdge
                    }, ElementId.InvalidElementId);

            builder4.OpenConnectedFaceSet(true);
            builder4.AddFace(faceLeftTopCorner1);
            builder4.AddFace(faceLeftTopCorner2);
            builder4.CloseConnectedFaceSet();

            builder4.Target = TessellatedShapeBuilderTarget.AnyGeometry;
            builder4.Fallback = TessellatedShapeBuilderFallback.Mesh;
            builder4.Build();
            var result4 = builder4.GetBuildResult();
            if (result4.GetNumberOfFaceSets() > 0)
            {
                var outcome = result4.Outcome;
                if (outcome != TessellatedShapeBuilderOutcome.Nothing)
                {
                    topLeftFlareCornerSolid = result4.GetGeometricalObjects().First() as Solid;
                }
            }
            if (topLeftFlareCornerSolid != null)
            {
                solids.Add(topLeftFlareCornerSolid);
            }

            // right flare
            Solid rightFlareSolid = null;
            // Fifth piece mirrors the third on the right side.
            TessellatedShapeBuilder builder5 = new TessellatedShapeBuilder();
            TessellatedFace faceRightBase1 = new TessellatedFace(new List<XYZ>()
                    {
                        rampPoints.RightSide.StartingPointBot,
                        rampPoints.RightSide.SideFlareOnEdge,
                        rampPoints.RightSide.RampRunning
                    }, ElementId.InvalidElementId);
            builder5.OpenConnectedFaceSet(true);
            builder5.AddFace(faceRightBase1);
            builder5.CloseConnectedFaceSet();

            builder5.Target = TessellatedShapeBuilderTarget.AnyGeometry;
            builder5.Fallback = TessellatedShapeBuilderFallback.Mesh;
            builder5.Build();
            var result5 = builder5.GetBuildResult();
            if (result5.GetNumberOfFaceSets() > 0)
            {
                var outcome = result5.Outcome;
                if (outcome != TessellatedShapeBuilderOutcome.Nothing)
                {
                    rightFlareSolid = result5.GetGeometricalObjects().First() as Solid;
                }
            }
            if (rightFlareSolid != null)
            {
                solids.Add(rightFlareSolid);
            }

            // right top flare
            Solid topRightFlareCornerSolid = null;
            // Sixth piece mirrors the fourth on the right side.
            TessellatedShapeBuilder builder6 = new TessellatedShapeBuilder();
            TessellatedFace faceRightTopCorner1 = new TessellatedFace(new List<XYZ>()
                    {
                        rampPoints.RightSide.StartingPointBot,
                        triangleRightMore,
                        triangleRightNon
                    }, ElementId.InvalidElementId);
            TessellatedFace faceRightTopCorner2 = new TessellatedFace(new List<XYZ>()
                    {
                        rampPoints.RightSide.StartingPointBot,
                        triangleRightNon,
                        rampPoints.RightSide.SideFlareOnEdge
                    }, ElementId.InvalidElementId);

            builder6.OpenConnectedFaceSet(true);
            builder6.AddFace(faceRightTopCorner1);
            builder6.AddFace(faceRightTopCorner2);
            builder6.CloseConnectedFaceSet();

            builder6.Target = TessellatedShapeBuilderTarget.AnyGeometry;
            builder6.Fallback = TessellatedShapeBuilderFallback.Mesh;
            builder6.Build();
            var result6 = builder6.GetBuildResult();
            if (result6.GetNumberOfFaceSets() > 0)
            {
                var outcome = result6.Outcome;
                if (outcome != TessellatedShapeBuilderOutcome.Nothing)
                {
                    topRightFlareCornerSolid = result6.GetGeometricalObjects().First() as Solid;
                }
            }
            if (topRightFlareCornerSolid != null)
            {
                solids.Add(topRightFlareCornerSolid);
            }

            // Order matters to InterpolateEdgeOfRamp, which stops at the first solid a probe hits:
            // far fan, running area, left flare, left corner, right flare, right corner, minus any
            // piece that did not build.
            return solids;
        }

        /// <summary>
        /// Method for getting faces from solid for current ramp points
        /// </summary>
        public static List<Face> GetFacesFromSolidForCurrentRampPoints(Document doc, DataFromSelection dataFromSelection, RampPoints rampPoints)
        {
            // Stays empty when the host is not a HostObject, has no solid, or reports no top
            // faces.
            List<Face> listForRoundingEdgesAround = new List<Face>();

            var hostEl = doc.GetElement(ElementId.Parse(dataFromSelection.PickedHostElement));
            if (hostEl is HostObject hostObjectEl)
            {
                // The highlighted loop's curves between the two flare points are merged into one
                // spline, and every top-face test below measures against it.
                List<Curve> curvess = dataFromSelection.HighlightedLoop.GetSplineBetweenPoints(rampPoints.LeftSide.SideFlareOnEdge, rampPoints.RightSide.SideFlareOnEdge);

                Curve firstSpline = CurvesBL.CombineAllCurvesToSpline(curvess); // the main point - spline with the connected points
                if (rampPoints.IsExtended)
                {
                    // For an extended ramp the spline is trimmed by
                    // TempTrimBoundaryForTheSketchBoundary before any face is tested.
                    firstSpline = CurvesBL.TempTrimBoundaryForTheSketchBoundary(doc, hostEl, rampPoints, firstSpline);
                }
                // Geometry is read with references so each face's Reference can be turned into a
                // stable string and matched against the top-face list.
                var solid = GetSolidFromElement(doc, hostObjectEl, true);
                if (solid != null)
                {
                    // detect testing faces
                    var topFaceRefsOfHost = new List<string>(HostObjectUtils.GetTopFaces(hostObjectEl).Select(r => r.ConvertToStableRepresentation(doc)));
                    if (!topFaceRefsOfHost.Any())
                    {
                        return listForRoundingEdgesAround;
                        
                    }

                    List<Face> faces = new List<Face>();
                    faces.AddRange(solid.Faces.Cast<Face>());

                    List<Face> topFaces = faces.Where(x => topFaceRefsOfHost.Contains(x.Reference.ConvertToStableRepresentation(doc))).ToList();

                    foreach (var face in topFaces)
                    {
                        // Per-face flags: counted1 and counted2 record a first and a further
                        // endpoint on the spline, countMax an endpoint at the spline's start,
                        // countMin one at its end, and countMMiddle one strictly between.
                        bool countMin = false;
                        bool countMax = false;
                        bool countMMiddle = false;
                        bool counted1 = false;
                        bool counted2 = false;

                        var edgeArrays = face.EdgeLoops;
                        foreach (EdgeArray item in edgeArrays)
                        {
                            foreach (Edge item1 in item)
                            {
                                var curve = ((Edge)item1).AsCurve();
                                XYZ point0 = curve.GetEndPoint(0);
                                XYZ point1 = curve.GetEndPoint(1);

                                // An endpoint counts as on the spline when its projection distance
                                // is below 0.0001. Both endpoints of every edge are tested, so a
                                // corner shared by two edges of the loop is counted twice.
                                IntersectionResult intRes0Point = firstSpline.Project(point0);
                                if (intRes0Point.Distance < 0.0001)
                                {
                                    if (counted1)
                                    {
                                        counted2 = true;
                                    }
                                    else
                                    {
                                        counted1 = true;
                                    }
                                    // A normalized parameter under 0.0001 means the spline's start
                                    // and sets countMax; one within 0.0001 of 1 means its end and
                                    // sets countMin.
                                    if (firstSpline.ComputeNormalizedParameter(intRes0Point.Parameter) < 0.0001)
                                    {
                                        countMax = true;
                                    }
                                    else if (1 - firstSpline.ComputeNormalizedParameter(intRes0Point.Parameter) < 0.0001)
                                    {
                                        countMin = true;
                                    }
                                    else
                                    {
                                        countMMiddle = true;
                                    }
                                }
                                // Same test, with the same tolerances, for the edge's other
                                // endpoint.
                                IntersectionResult intRes1Point = firstSpline.Project(point1);
                                if (intRes1Point.Distance < 0.0001)
                                {
                                    if (counted1)
                                    {
                                        counted2 = true;
                                    }
                                    else
                                    {
                                        counted1 = true;
                                    }
                                    if (firstSpline.ComputeNormalizedParameter(intRes1Point.Parameter) < 0.0001)
                                    {
                                        countMax = true;
                                    }
                                    else if (1 - firstSpline.ComputeNormalizedParameter(intRes1Point.Parameter) < 0.0001)
                                    {
                                        countMin = true;
                                    }
                                    else
                                    {
                                        countMMiddle = true;
                                    }
                                }
                            }
                        }

                        // A face is kept when at least two endpoint hits were seen, it does not
                        // touch both spline ends, and at least one hit falls inside the spline.
                        // Example: a face touching the start and one middle point qualifies; a
                        // face touching only the two ends does not.
                        if (counted2 && !(countMax && countMin) && countMMiddle)
                        {
                            listForRoundingEdgesAround.Add(face);
                        }
                    }
                }

            }
            return listForRoundingEdgesAround;
        }

        /// <summary>
        /// Method for getting Solid from element
        /// </summary>
        public static Solid GetSolidFromElement(Document doc, Element hostElement, bool computeReference)
        {
            // Without computeReference default Options are used; with it, references are computed,
            // hidden objects included, and geometry is taken as seen in the active view.
            Options opt = new Options();
            if (computeReference)
            {
                opt.ComputeReferences = true;
                opt.IncludeNonVisibleObjects = true;
                opt.View = doc.ActiveView;
            }

            var geometry = hostElement.get_Geometry(opt); // method for getting geometryElement

            // Only top-level objects of the geometry element are searched and the first Solid is
            // returned; null when there is none, which callers check.
            Solid resultSolid = geometry.FirstOrDefault(x => x is Solid) as Solid;

            return resultSolid;
        }

        /// <summary>
        /// Method for getting list of points for points around curve
        /// </summary>
        public static List<List<XYZ>> GetListOfPointsForEveryFaceFromRampPoints(RampPoints rampPoints)
        {
            // Three point groups: the left flare triangle (flare, start, running), the middle
            // quadrilateral (left start, left running, right running, right start), and the right
            // flare triangle in the same order as the left.
            List<List<XYZ>> result = new List<List<XYZ>>();

            List<XYZ> pointsLeftSide = new List<XYZ>();
            pointsLeftSide.Add(rampPoints.LeftSide.SideFlareOnEdge);
            pointsLeftSide.Add(rampPoints.LeftSide.StartingPointBot);
            pointsLeftSide.Add(rampPoints.LeftSide.RampRunning);
            result.Add(pointsLeftSide);

            List<XYZ> pointsMiddleSide = new List<XYZ>();
            pointsMiddleSide.Add(rampPoints.LeftSide.StartingPointBot);
            pointsMiddleSide.Add(rampPoints.LeftSide.RampRunning);
            pointsMiddleSide.Add(rampPoints.RightSide.RampRunning);
            pointsMiddleSide.Add(rampPoints.RightSide.StartingPointBot);
            result.Add(pointsMiddleSide);

            List<XYZ> pointsRightSide = new List<XYZ>();
            pointsRightSide.Add(rampPoints.RightSide.SideFlareOnEdge);
            pointsRightSide.Add(rampPoints.RightSide.StartingPointBot);
            pointsRightSide.Add(rampPoints.RightSide.RampRunning);
            result.Add(pointsRightSide);
            return result;
        }

        /// <summary>
        /// Method for colorize faces from solid
        /// </summary>
        public static void PaintFacesWithMaterial(Document doc, string pickedHostElement,List<Face> solidFaces, ElementId materialId)
        {
            // All faces are painted in one transaction; each face must belong to the host's own
            // geometry, such as those returned by GetFacesFromSolidForCurrentRampPoints.
            var hostId = ElementId.Parse(pickedHostElement);
            using (Transaction t = new Transaction(doc))
            {
                t.Start(Command.MemberTypeCreate);

                foreach (var face in solidFaces)
                {
                    doc.Paint(hostId, face, materialId);
                }

                t.Commit();
            }
        }

        /// <summary>
        /// Method foe deleting point from a sketch of host element
        /// </summary>
        public static void DeletePointFromSketch(UIApplication uiapp,XYZ position , DataFromSelection dataFromSelection)
        {
            var doc = uiapp.ActiveUIDocument.Document;
            var hostElement = doc.GetElement(ElementId.Parse(dataFromSelection.PickedHostElement));

            ElementClassFilter slabSketchFilter = new ElementClassFilter(typeof(Sketch));
            // First throws when the host has no dependent Sketch, so this only works for
            // sketch-based hosts.
            ElementId sketchId = hostElement.GetDependentElements(slabSketchFilter).First();
            Sketch slabSketch = doc.GetElement(sketchId) as Sketch;
            var profile = slabSketch.Profile;
        }

        /// <summary>
        ///  Method to detect max value for a solids
        /// </summary>
        public static double GetMaxElevationForAllSolids(List<Solid> solids)
        {
            // Seeding with the first solid's top instead of leaving 0 keeps the result right when
            // every solid lies below Z 0; an empty list makes First throw.
            double max = 0;
            max = solids.First().GetBoundingBox().Max.Z;
            foreach (var item in solids)
            {
                BoundingBoxXYZ boundingBox = item.GetBoundingBox();
                if (boundingBox.Max.Z > max)
                {
                    max = boundingBox.Max.Z;
                }
            }
            return max;
        }

        /// <summary>
        /// Method for deleting point from sketch or from shape editor
        /// </summary>
        public static void DeletePointInHostElement(Document document, Element el, SlabShapeVertex vertexItem)
        {
            // The shape editor is fetched without enabling it; the work itself is a sketch edit.
            var shapeEditor = SolidBL.GetSlabShapeEditorFromPickedElement(document, el,false);
            UseSlapeEditorForPoints(document, el, shapeEditor, vertexItem);
        }

        /// <summary>
        /// Method for deleting shape space by slabShapeEditor
        /// </summary>
        private static void UseSlapeEditorForPoints(Document doc, Element el, SlabShapeEditor shapeEditor, SlabShapeVertex vertexItem)
        {
            // get Z from floor sketch
            ElementClassFilter slabSketchFilter = new ElementClassFilter(typeof(Sketch));
            // The sketch plane origin supplies the elevation the vertex is projected onto; First
            // throws when the element has no dependent Sketch.
            ElementId sketchId = el.GetDependentElements(slabSketchFilter).First();
            Sketch slabSketch = doc.GetElement(sketchId) as Sketch;

            double hostElevation = slabSketch.SketchPlane.GetPlane().Origin.Z;

            XYZ pointOnSketchPlane = new XYZ(vertexItem.Position.X, vertexItem.Position.Y, hostElevation);

            // A full circle of that fixed radius, centred on the vertex's X and Y at sketch
            // elevation, lying in the XY plane.
            Curve newCurve = Arc.Create(pointOnSketchPlane, 0.0026246719160104987, 0, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY);

            ElementId newId = ElementId.InvalidElementId;
            // One preprocessor instance is attached to both transactions and passed to both scope
            // commits, so sketch failures in either scope go through it.
            SketchFailurePreProcessor preProcessor = new SketchFailurePreProcessor();
            using (SketchEditScope scope = new SketchEditScope(doc, Command.LoopTypeCreate))
            {
                scope.Start(sketchId);
                using (Transaction t = new Transaction(doc, Command.SketchTransactionName))
                {
                    preProcessor.Set(t);
                    t.Start();
                    doc.Regenerate();
                    // The circle lies flat at hostElevation, so its first tessellated point has
                    // that Z and altitude comes out 0; only if tessellation gave no point would
                    // basePoint fall to 0 and the circle be raised by hostElevation.
                    var basePoint = newCurve.Tessellate().FirstOrDefault()?.Z ?? 0;

                    var altitude = hostElevation - basePoint;
                    var translation = Transform.CreateTranslation(XYZ.BasisZ * altitude);


                    var newModelCurve = doc.Create.NewModelCurve(newCurve.CreateTransformed(translation), slabSketch.SketchPlane);
                    // The created curve's id is kept for the second scope, which removes it.
                    newId = newModelCurve.Id;
                    t.Commit();
                }
                scope.Commit(preProcessor);
            }
            // The second scope runs only when the first one produced a curve, and deletes that
            // same curve, so the sketch is committed twice and ends without the circle.
            if (newId.ToString() != ElementId.InvalidElementId.ToString())
            {
                using (SketchEditScope scope = new SketchEditScope(doc, Command.LoopTypeCreate))
                {
                    scope.Start(sketchId);
                    using (Transaction t = new Transaction(doc, Command.SketchTransactionName))
                    {
                        preProcessor.Set(t);
                        t.Start();
                        doc.Delete(newId);
                        t.Commit();
                    }
                    scope.Commit(preProcessor);
                }
            }
        }

        /// <summary>
        /// Method for interpolation edge of the ramp to the ramp
        /// </summary>
        public static bool InterpolateEdgeOfRamp(UIApplication uiapp, DataFromSelection dataFromSelection, List<Solid> solids, List<Curve> edgeCurves, List<Curve> allSketchCurves,double runningLength)
        {
            bool pointsAreDeleted = false;
            Document doc = uiapp.ActiveUIDocument.Document;

            SlabShapeEditor shapeEditor = null;

            var hostEl = uiapp.ActiveUIDocument.Document.GetElement(ElementId.Parse(dataFromSelection.PickedHostElement));
            var boundingBoxElement = hostEl.get_BoundingBox(null);

            // The probe line spans from 10 units above the host's bounding box to 10 units below
            // it, so it crosses any solid face lying within that height band.
            var baseZ = boundingBoxElement.Min.Z - 10;
            var maxZ = boundingBoxElement.Max.Z + 10;

            shapeEditor = SolidBL.GetSlabShapeEditorFromPickedElement(doc, dataFromSelection.PickedHostElement, false);
            // Read-only vertices are used only as a filter, so no new point is drawn where one
            // already sits.
            List<SlabShapeVertex> currentShapeVertices = shapeEditor.SlabShapeVertices.Cast<SlabShapeVertex>().Where(x => x.IsReadOnly).ToList();


            // Edge curves are tessellated into points and flattened to Z 0; points that
            // ExceptWithTolerance matches to a read-only vertex position are removed before
            // drawing.
            List<XYZ> pointsForSketch = edgeCurves.SelectMany(x => x.Tessellate()).ToList();
            List<XYZ> pointsForSketchLimited = pointsForSketch.Select(x => new XYZ(x.X, x.Y, 0)).ToList();
            List<XYZ> pointsForSketchDistinct = pointsForSketchLimited.ExceptWithTolerance(currentShapeVertices.Select(x => x.Position)).ToList();

            using (Transaction t2 = new Transaction(doc))
            {
                // Drawn points are committed only while the shape editor is enabled; otherwise the
                // transaction is rolled back with its failures cleared.
                t2.Start(Command.PlusTabAddPoints);
                foreach (var item in pointsForSketchDistinct)
                {                   
                    shapeEditor.DrawPoint(item);
                }

                if (shapeEditor.IsEnabled)
                {
                    t2.Commit();
                }
                else
                {
                    var failureOptions = t2.GetFailureHandlingOptions();
                    failureOptions = failureOptions.SetClearAfterRollback(true);
                    t2.RollBack(failureOptions);
                }

                // True when t2 did not end rolled back, whether by the branch above or by a failed
                // commit; only then does the interpolation below run.
                pointsAreDeleted = t2.GetStatus() != TransactionStatus.RolledBack;
            }


            if (pointsAreDeleted)
            {
                // The editor is read again after the commit so its vertex list includes the newly
                // drawn points; every vertex that is not read-only gets a probe.
                shapeEditor = SolidBL.GetSlabShapeEditorFromPickedElement(doc, dataFromSelection.PickedHostElement, false);
                List<SlabShapeVertex> currentShapeVerticesForInterpolate = shapeEditor.SlabShapeVertices.Cast<SlabShapeVertex>().Where(x => !x.IsReadOnly).ToList();
                using (Transaction t = new Transaction(doc))
                {
                    t.Start(Command.EnableSketchPlane);

                    foreach (var vertex in currentShapeVerticesForInterpolate)
                    {
                        foreach (var solidItem in solids)
                        {
                            bool countedIntersect = false;
                            foreach (var solidFaceItem in solidItem.Faces)
                            {
                                XYZ vertPosition = vertex.Position;
                                // A vertical line through the vertex's X and Y, running from maxZ
                                // down to baseZ.
                                Line lineTest = Line.CreateBound(new XYZ(vertPosition.X, vertPosition.Y, maxZ), new XYZ(vertPosition.X, vertPosition.Y, baseZ));
                                IntersectionResultArray results = null;
                                SetComparisonResult result = ((Face)solidFaceItem).Intersect(lineTest, out results);

                                // Of the comparison results, only Overlap passes this test, and
                                // only then is an intersection point read.
                                if (result != SetComparisonResult.Disjoint && result != SetComparisonResult.Subset && result != SetComparisonResult.Superset && result != SetComparisonResult.Equal)
                                {
                                    if (results != null)
                                    {
                                        if (results.Size > 0)
                                        {
                                            IntersectionResult interRes = results.get_Item(0);
                                            XYZ vertIntPoint = interRes.XYZPoint;

                                            // The offset is the hit point's Z minus the host
                                            // elevation from the selection. Example: elevation 10
                                            // and a hit at Z 9.5 give −0.5, so the vertex is set
                                            // 0.5 below.
                                            double altitude = vertIntPoint.Z - dataFromSelection.HostObjectElevation;

                                            // это точка на самом объекте
                                            shapeEditor.ModifySubElement(vertex, altitude);

                                            // The first face of the first solid hit wins; both
                                            // loops stop, so a vertex is moved at most once, and a
                                            // vertex no solid covers keeps its height.
                                            countedIntersect = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (countedIntersect)
                            {
                                break;
                            }
                        }                       
                    }
                    // All vertex moves are committed together in this one transaction.
                    t.Commit();
                }               
            }
            return pointsAreDeleted;

        }

        /// <summary>
        /// Method publicly available for getting shape editor
        /// </summary>
        public static SlabShapeEditor GetSlabShapeEditorFromPickedElement(Document doc,string pickedHostElement, bool initializeShapeEditor)
        {
            // Floor is tried first, then RoofBase; any other element gives null.
            SlabShapeEditor shapeEditor = null;
            var element = doc.GetElement(ElementId.Parse(pickedHostElement));

            if (initializeShapeEditor)
            {
                // Enabling runs before the editor is read, so a caller asking for initialisation
                // gets an editor that has gone through StartShapeEditorAndCancelSelection.
                StartShapeEditorAndCancelSelection(element);
            }

            var floor = element as Floor;
            if (floor != null)
            {
                shapeEditor = floor.SlabShapeEditor;
            }
            else
            {
                var roof = element as RoofBase;
                if (roof != null)
                {
                    shapeEditor = roof.SlabShapeEditor;
                }
            }

            return shapeEditor;
        }

        /// <summary>
        /// Method publicly available for getting shape editor
        /// </summary>
        public static SlabShapeEditor GetSlabShapeEditorFromPickedElement(Document doc, Element pickedElement, bool initializeShapeEditor)
        {
            // Same lookup as the overload above, for a caller already holding the element.
            SlabShapeEditor shapeEditor = null;

            if (initializeShapeEditor)
            {
                StartShapeEditorAndCancelSelection(pickedElement);
            }

            var floor = pickedElement as Floor;
            if (floor != null)
            {
                shapeEditor = floor.SlabShapeEditor;
            }
            else
            {
                var roof = pickedElement as RoofBase;
                if (roof != null)
                {
                    shapeEditor = roof.SlabShapeEditor;
                }
            }

            return shapeEditor;
        }

        /// <summary>
        /// Method for staring the shape editor and cancelation of interpolation
        /// </summary>
        private static void StartShapeEditorAndCancelSelection(Element pickedElement)
        {
            // The editor is found the same way as in the lookup methods: Floor first, then
            // RoofBase.
            SlabShapeEditor localShapeEditor = null;
            Floor floor = pickedElement as Floor;
            if (floor != null)
            {
                localShapeEditor = floor.SlabShapeEditor;
            }
            else
            {
                var roof = pickedElement as RoofBase;
                if (roof != null)
                {
                    localShapeEditor = roof.SlabShapeEditor;
                }
            }

            // The editor is enabled only when it has no read-only vertices; otherwise it is left
            // as it is.
            List<SlabShapeVertex> currentShapeVertices = localShapeEditor.SlabShapeVertices.Cast<SlabShapeVertex>().Where(x => x.IsReadOnly).ToList();
            if (!currentShapeVertices.Any())
            {
                using (var t = new Transaction(pickedElement.Document))
                {
                    // Enable runs inside its own transaction, and WindowHandler.CancelSelection is
                    // called before that transaction commits.
                    t.Start(Command.SolidTransactionName);
                    localShapeEditor.Enable();
                    WindowHandler.
                    CancelSelection();
                    t.Commit();
                }
            }
        }
    }
}
