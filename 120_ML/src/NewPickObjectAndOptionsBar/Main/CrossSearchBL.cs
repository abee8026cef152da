/*
 * Finds where the model curves visible in the active view cross a search line, as seen along a
 * view direction. The line is swept along that direction into a quadrilateral, which is built as a
 * tessellated solid; each curve is intersected with its face. Each hit is carried back along the
 * direction onto the search line to get a parameter. Hits with a non-null Isogypsum are returned
 * sorted by that parameter, or null when there are none. The chosen direction is written back
 * through the ref argument for later calls, and a second method snaps stored hits back onto their
 * curves after elevations change.
 */
using ML.Entities.CrossLine;

using ML.NewPickObjectAndOptionsBar.MultipleLinesSelection;

using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ML.NewPickObjectAndOptionsBar.Handlers;
using System;
using System.Windows;

namespace ML.NewPickObjectAndOptionsBar.Main
{
    public static class CrossSearchBL
    {
        /// <summary>
        /// Получает список элементов с которыми есть пересечение на выбранном виде
        /// </summary>
        public static List<CrossLineIntersection> GetCurvesByCrossing(Document doc, Line lineForSearch,
            ref XYZ savedViewDirection, bool forCreation = false)
        { 
            // The two endpoints form the near edge of the search face.
            var pointStart = lineForSearch.GetEndPoint(0);
            var pointEnd = lineForSearch.GetEndPoint(1);

            List<CrossLineIntersection> unionListCurve = null;
            List<CrossLineIntersection> crossLinesIntersections = null;

            // Only model curves visible in the active view are tested.
            var modelCurves =
                new FilteredElementCollector(doc, doc.ActiveView.Id)
                    .OfClass(typeof(CurveElement))
                    .Where(x => x is ModelCurve)
                    .Cast<ModelCurve>()
                    .ToList();

            XYZ viewDirection = null;

            if (forCreation)
            {
                // For creation the view direction is forced to point downward; for example (0,0,1)
                // becomes (0,0,-1).
                viewDirection = doc.ActiveView.ViewDirection;

                if (viewDirection.Z > 0)
                {
                    viewDirection = viewDirection.Negate();
                }
            }
            else
            {
                // Otherwise the direction saved by an earlier call is reused, with straight down
                // as the default.
                if (savedViewDirection == null)
                {
                    viewDirection = XYZ.BasisZ.Negate();
                }
                else
                {
                    viewDirection = savedViewDirection;
                }
            }

            // The value equals 2·Z/dirZ. Example: start Z is 5 and direction (0,0,-1), so the
            // factor is -10 and the height is 10. The far edge then lands at Z = -5, so the face
            // spans Z from 5 down to -5.
            var scalingFactor = (pointStart.Z - -pointStart.Z) / viewDirection.Z;
            var scaleHeight = Math.Abs(scalingFactor);

            var faceStart = pointStart;
            var faceEnd = pointEnd;

            // A line at zero elevation gives no depth, so the face is made to span the
            // elevations of the visible curves on both sides of the line instead.
            if (scaleHeight == 0)
            {
                foreach (var modelCurve in modelCurves)
                {
                    var box = modelCurve.get_BoundingBox(null);
                    if (box != null)
                    {
                        // Example: a curve box from Z -3 to 8 with direction Z of -1 gives a reach
                        // of 8.
                        var reach = Math.Max(Math.Abs(box.Min.Z), Math.Abs(box.Max.Z)) / Math.Abs(viewDirection.Z);
                        scaleHeight = Math.Max(scaleHeight, reach);
                    }
                }

                // The near edge is moved back against the direction, so the face reaches both
                // sides of the line.
                faceStart = pointStart - viewDirection * scaleHeight;
                faceEnd = pointEnd - viewDirection * scaleHeight;
            }

            var pointStart1 = pointStart + viewDirection * scaleHeight;
            var pointEnd1 = pointEnd + viewDirection * scaleHeight;
            
            Face face = null;
            Solid solid = null;
            
            var builder = new TessellatedShapeBuilder();
            
            // The corners go start, end, far end, far start, forming one quadrilateral face.
            var tesselFace = new TessellatedFace(
                new List<XYZ> { faceStart, faceEnd, pointEnd1, pointStart1 },
                ElementId.InvalidElementId);
            
            builder.OpenConnectedFaceSet(true);
            builder.AddFace(tesselFace);
            builder.CloseConnectedFaceSet();
            builder.Target = TessellatedShapeBuilderTarget.Solid;
            // With Abort as the fallback, a failed build gives no geometry, and the face is taken
            // only when a face set exists and the outcome is not Nothing.
            builder.Fallback = TessellatedShapeBuilderFallback.Abort;
            builder.Build();

            var res = builder.GetBuildResult();
            
            if (res.GetNumberOfFaceSets() > 0)
            {
                var outcome = res.Outcome;
                if (outcome != TessellatedShapeBuilderOutcome.Nothing)
                {
                    // The first object built is taken as the solid, and its first face is used for
                    // the intersections.
                    solid = res.GetGeometricalObjects().First() as Solid;
                    face = solid.Faces[0];
                }
            }

            if (face != null)
            {
                foreach (var modelCurve in modelCurves)
                {
                    var curve = modelCurve.GeometryCurve.Clone();
                    
                    IntersectionResultArray arr = null;
                    SetComparisonResult result = face.Intersect(curve, out arr);

                    // Disjoint curves are skipped. Otherwise every intersection point reported in
                    // the array is handled.
                    if (result != SetComparisonResult.Disjoint)
                    {
                        if (arr.Size > 0)
                        {
                            foreach (var item in arr)
                            {
                                var c = item as IntersectionResult;
                                var point = c.XYZPoint;

                                // An unbound line through the hit runs opposite to the view
                                // direction, and its overlap point with the search line locates
                                // the hit on that line. A null overlap drops the hit.
                                Line line2 = Line.CreateUnbound(point, viewDirection.Negate());

                                XYZ project = null;
                                project = WELBEBEX.CurveIntersections.GetOverlapPoint(line2, lineForSearch);

                                if (project != null)
                                {
                                    // Projecting gives the parameter along the search line. The
                                    // intersection stores the curve, the hit's Z as elevation,
                                    // that parameter and the hit point.
                                    var projectOnCrossLine = lineForSearch.Project(project);
                                    if (crossLinesIntersections == null)
                                    {
                                        crossLinesIntersections = new List<CrossLineIntersection>();
                                    }
                                    var crossLineIntersection = new CrossLineIntersection(modelCurve, point.Z, projectOnCrossLine.Parameter, point);
                                    crossLinesIntersections.Add(crossLineIntersection);
                                }
                            }
                        }
                    }
                }
            }
            
            // The list stays null when nothing was hit, and the method then returns null.
            if (crossLinesIntersections != null)
            {
                if (crossLinesIntersections.IsNotNullOrEmpty())
                {
                    // Hits whose Isogypsum is null are dropped.
                    unionListCurve = crossLinesIntersections.Where(x => x.Isogypsum != null).ToList();
                    if (unionListCurve.IsNotNullOrEmpty())
                    {
                        unionListCurve = GetCurveSorted(unionListCurve);
                    }
                }
            }

            // The direction is written back even when nothing was found.
            savedViewDirection = viewDirection;

            return unionListCurve;
        }

        /// <summary>
        /// After elevations change, each stored point is projected onto its Isogypsum curve's
        /// current geometry and its Z becomes the new elevation. For example, a curve moved up by 2
        /// raises both the point and the elevation by 2.
        /// </summary>
        public static void UpdateCrossLineElevationAfterSetElevation(List<CrossLineIntersection> crossLineIntersections)
        {
            foreach (var crossLineIntersection in crossLineIntersections)
            {
                var crossLine = crossLineIntersection.Isogypsum.GeometryCurve;
                var projectOnCrossLine = crossLine.Project(crossLineIntersection.Point);
                crossLineIntersection.Point = projectOnCrossLine.XYZPoint;
                crossLineIntersection.Elevation = crossLineIntersection.Point.Z;
            }
        }

        private static List<CrossLineIntersection> GetCurveSorted(List<CrossLineIntersection> points)
        {
            List<CrossLineIntersection> pointsSorted = null;

            // Sorting by ascending parameter orders the hits along the search line.
            pointsSorted = points.OrderBy(p => p.Parameter).ToList();

            return pointsSorted;
        }
    }
}
