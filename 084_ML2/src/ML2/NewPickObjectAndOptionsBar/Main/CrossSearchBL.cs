/*
 * Finds pinned model curves in the active view that a search line crosses when seen along a view
 * direction. A one-face solid is swept from the line along that direction, and each visible model
 * curve is intersected with the face. Each hit is mapped back onto the search line through
 * ElevationSelectors, then recorded with its curve, Z, line parameter and point. Results are
 * reduced to those whose Isogypsum is pinned and sorted along the line. The direction used is
 * written back so later non-creation calls reuse it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

namespace ML2.NewPickObjectAndOptionsBar.Main
{
    using ML2.Entities.CrossLine;

    public static class CrossSearchBL
    {
        public static List<CrossLineIntersection> GetCurvesByCrossing(
            Document doc,
            Autodesk.Revit.DB.Line lineForSearch,
            ref XYZ savedViewDirection,
            bool forCreation)
        {
            XYZ startPoint = lineForSearch.GetEndPoint(index: 0);
            XYZ endPoint = lineForSearch.GetEndPoint(index: 1);
            Face face = null;
            Solid solid = null;
            List<CrossLineIntersection> list = null;
            // Curve elements that are not a ModelCurve, such as detail curves, are skipped.
            List<ModelCurve> modelCurves = new FilteredElementCollector(doc, doc.ActiveView.Id).OfClass(typeof(CurveElement)).Where(ce => !(ce is TextNote)).OfType<ModelCurve>().ToList();
            XYZ viewDirection = null;
            // Creation uses the active view's direction, turned to point downward. Other calls
            // reuse the saved direction, or straight down (-Z) if none is saved.
            if (forCreation)
            {
                viewDirection = doc.ActiveView.ViewDirection;
                // For example, a plan direction of (0, 0, 1) becomes (0, 0, -1).
                if (viewDirection.Z > 0.0)
                {
                    viewDirection = viewDirection.Negate();
                }
            }
            else if (savedViewDirection == null)
            {
                viewDirection = XYZ.BasisZ.Negate();
            }
            else
            {
                viewDirection = savedViewDirection;
            }
            // The numerator is 2·Z. With start Z = 5 and direction (0, 0, -1), num = 10 / -1 =
            // -10, so distance is 10.
            double num = (startPoint.Z - -startPoint.Z) / viewDirection.Z;
            double distance = Math.Abs(num);
            XYZ faceStart = startPoint;
            XYZ faceEnd = endPoint;
            // A line at zero elevation gives no depth, so the face is made to span the
            // elevations of the visible curves on both sides of the line instead.
            if (distance == 0)
            {
                foreach (ModelCurve modelCurve in modelCurves)
                {
                    BoundingBoxXYZ box = modelCurve.get_BoundingBox(null);
                    if (box != null)
                        distance = Math.Max(distance, Math.Max(Math.Abs(box.Min.Z), Math.Abs(box.Max.Z)) / Math.Abs(viewDirection.Z));
                }
                // For curves spanning Z from -3 to 4 with direction (0, 0, -1), distance is 4, so
                // the face runs from Z = 4 down to Z = -4.
                faceStart = startPoint - viewDirection * distance;
                faceEnd = endPoint - viewDirection * distance;
            }
            // In the non-zero case, start Z = 5 and distance 10 put the offset edge at Z = -5, so
            // the face spans 5 to -5.
            XYZ startOffset = startPoint + viewDirection * distance;
            XYZ endOffset = endPoint + viewDirection * distance;
            TessellatedShapeBuilder tessellatedShapeBuilder = new TessellatedShapeBuilder();
            // The four corners, in order, form a single planar quadrilateral between the search
            // line and its offset copy.
            TessellatedFace tessellatedFace = new TessellatedFace(new List<XYZ> { faceStart, faceEnd, endOffset, startOffset }, ElementId.InvalidElementId);
            tessellatedShapeBuilder.OpenConnectedFaceSet(isVolumeClosed: true);
            tessellatedShapeBuilder.AddFace(tessellatedFace);
            tessellatedShapeBuilder.CloseConnectedFaceSet();
            tessellatedShapeBuilder.Target = TessellatedShapeBuilderTarget.Solid;
            // With Abort there is no mesh fallback. A failed build leaves face null, and the
            // method then returns null.
            tessellatedShapeBuilder.Fallback = TessellatedShapeBuilderFallback.Abort;
            tessellatedShapeBuilder.Build();
            TessellatedShapeBuilderResult tessellatedShapeBuilderResult = tessellatedShapeBuilder.GetBuildResult();
            if (tessellatedShapeBuilderResult.GetNumberOfFaceSets() > 0 && tessellatedShapeBuilderResult.Outcome != TessellatedShapeBuilderOutcome.Nothing)
            {
                solid = tessellatedShapeBuilderResult.GetGeometricalObjects().First() as Solid;
                face = solid.Faces[0];
            }
            if (face != null)
            {
                using (IEnumerator<ModelCurve> enumerator = modelCurves.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        Curve curve = enumerator.Current.GeometryCurve.Clone();
                        IntersectionResultArray intersectionResultArray = null;
                        // Disjoint curves or empty results are skipped. A curve can cross the face
                        // several times, and every crossing is handled.
                        if (face.Intersect(curve, out intersectionResultArray) != SetComparisonResult.Disjoint && intersectionResultArray.Size > 0)
                        {
                            foreach (IntersectionResult intersectionResult in intersectionResultArray)
                            {
                                XYZ xYZPoint = intersectionResult.XYZPoint;
                                // The unbound line runs through the hit against the view
                                // direction, back toward the search line.
                                Line unboundLine = Line.CreateUnbound(xYZPoint, viewDirection.Negate());
                                XYZ crossPoint = null;
                                // The helper is chosen by the host application's major version
                                // number, parsed from its string form.
                                if (Convert.ToInt32(doc.Application.VersionNumber) < 2027)
                                {
                                    crossPoint = ElevationSelectors.ew(unboundLine, lineForSearch);
                                }
                                else
                                {
                                    crossPoint = ElevationSelectors.ey(unboundLine, lineForSearch);
                                }
                                // A null point means the helper found no crossing, and the hit is
                                // dropped.
                                if (crossPoint != null)
                                {
                                    // The projection parameter gives the hit's position along the
                                    // search line, which is used for sorting.
                                    IntersectionResult projection = lineForSearch.Project(crossPoint);
                                    if (list == null)
                                    {
                                        list = new List<CrossLineIntersection>();
                                    }
                                    // The stored elevation is the hit's Z on the model curve, not
                                    // the Z of the point on the search line.
                                    CrossLineIntersection crossLineIntersection = new CrossLineIntersection(enumerator.Current, xYZPoint.Z, projection.Parameter, xYZPoint);
                                    list.Add(crossLineIntersection);
                                }
                            }
                        }
                    }
                }
            }
            List<CrossLineIntersection> result = null;
            if (list != null && list.Any())
            {
                // Keeps only records whose Isogypsum is pinned. Hits with none pinned give an
                // empty list, while no hits at all give null.
                result = list.Where(cli => cli.Isogypsum.Pinned).ToList();                
                if (result.Any())
                {
                    result = CrossSearchBL.GetSortedByLocationCrossLineIntersections(result);
                }
            }
            // The direction is saved even when nothing was found.
            savedViewDirection = viewDirection;
            return result;
        }

        /// <summary>
        /// After curves have been moved, each stored point is re-projected onto its curve's current
        /// geometry, and that point's Z becomes the new elevation.
        /// </summary>
        public static void UpdateCrossLineElevationAfterSetElevation(List<CrossLineIntersection> crossLineIntersections)
        {
            foreach (CrossLineIntersection item in crossLineIntersections)
            {
                Curve geometryCurve = ((CurveElement)item.Isogypsum).GeometryCurve;
                IntersectionResult intersectionResult = geometryCurve.Project(item.Point);
                item.Point = intersectionResult.XYZPoint;
                item.Elevation = item.Point.Z;                
            }
        }

        private static List<CrossLineIntersection> GetSortedByLocationCrossLineIntersections(
            List<CrossLineIntersection> crossLineIntersections)
        {
            List<CrossLineIntersection> result = null;
            // Ascending parameter orders the hits from the line's start toward its end; ties keep
            // their original order.
            result = crossLineIntersections.OrderBy(cli => cli.Parameter).ToList();
            return result;
        }
    }
}
