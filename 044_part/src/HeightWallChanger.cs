/*
 * Builds and trims solids for Revit walls, works out a point outline along each wall's side, and
 * creates and deletes temporary 3D views. WallGeometryHelper pairs walls with solids and extrudes
 * each solid upward by the vertical span of its faces plus a margin. It can clone solids and trim
 * them with half-spaces taken from the wall's faces, and it can collect edge points from lower and
 * upper solid groups, ordered along the wall line. ViewBuilder makes isometric views that either
 * reveal given elements or show almost nothing through a tiny section box, and it deletes views
 * while ignoring failures. Creating or deleting a view needs an open transaction; only
 * CreateIsolatedView (when asked) and DeleteViewInTransaction open their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;

internal static class WallGeometryHelper
{
    /// <summary>
    /// Returns one entry per paired wall whose extrusions produced solids. If the pairing step
    /// yields nothing, it returns an empty list.
    /// </summary>
    public static List<(Wall, List<Solid>)> ClipWallSolids(List<Wall> walls, List<Solid> solids)
    {
        var wallSolids = GeometryUtils.IsSamePointList(walls, solids);
        if (!CollectionUtil.HasItems(wallSolids)) return new List<(Wall wall, List<Solid> solid)>();
        var wallSolidFaces = wallSolids.SelectMany(p => p.Item2.Select(x => GeometryUtils.GetFaceFromSolidFaces(x, true))).ToList();
        var wallSideFaces = wallSolids.SelectMany(p => p.Item2.Select(x => GeometryUtils.GetFaceFromSolidFaces(x, false))).ToList();
        // Margin added so each extrusion reaches slightly past the measured vertical span.
        double thickness = 0.1;
        double minZ = GeometryUtils.GetMinBoundary(wallSolidFaces, 0d);
        double maxZ = GeometryUtils.GetMaxBoundary(wallSideFaces, 0d);
        // Example: minZ 0 and maxZ 10 give an extent of 10.1 in Revit internal units (feet).
        double extent = Math.Abs(maxZ - minZ) + thickness;
        List<(Wall, List<Solid>)> result = new List<(Wall, List<Solid>)>();
        foreach ((Wall wall, List<Solid> wallSolidList) in wallSolids) {
            // The list holds only true, so each wall gets a single extrusion along +Z.
            foreach (bool isZPlus in new List<bool>() { true }) {
                XYZ normal = isZPlus ? XYZ.BasisZ : XYZ.BasisZ.Negate();
                var test = wallSolidList.Select(p => SolidFactory.ExtrudeSolid(p, normal, extent))
                    .Where(n => n != null).ToList();
                // A wall whose solids all fail to extrude gets no entry.
                if (!CollectionUtil.HasItems(test)) continue;
                test = SolidFactory.CreateSolidFromFaces(test);
                result.Add((wall, test));
            }
        }
        // Also drops entries where the combined build from the extrusions came back empty.
        return result.Where(p => CollectionUtil.HasItems(p.Item2)).ToList();
    }

    /// <summary>
    /// Each input solid is cloned before cutting, so the inputs are not modified. The output keeps
    /// the input's count and order.
    /// </summary>
    public static List<Solid> CutSolidsByWallFaces(List<Solid> solids, Wall wall) {
        var cutSolids = new List<Solid>();
        foreach (var solid in solids) {
            var cutSolid = SolidUtils.Clone(solid);
            try {
                RevitExtensions.ExtendCurve(ExporterIFCUtils.GetWallTrimmedCurve(wall).Clone(), 0.15);
                var faceDataList = WallSegmenter.BuildFromWall(wall);
                foreach (var faceData in faceDataList) {
                    // A face that is not planar makes this cast throw. The outer catch absorbs it,
                    // so the solid keeps only the cuts made before that face.
                    var planarFace = (PlanarFace)faceData.Face;
                    // CutWithHalfSpace keeps the part on the positive side of the plane. Reversing
                    // the face normal therefore keeps the material behind each face.
                    Plane plane = Plane.CreateByNormalAndOrigin(planarFace.FaceNormal.Negate(), planarFace.Origin);
                    try {
                        var halfspaced = BooleanOperationsUtils.CutWithHalfSpace(cutSolid, plane);
                        // A null result or a failed cut leaves the previous solid in place, and
                        // the loop moves on to the next face.
                        if (halfspaced != null) {
                            cutSolid = halfspaced;
                        }
                    } catch (Exception) {
                    }
                }
            } catch (Exception) {
            }

            cutSolids.Add(cutSolid);
        }

        return cutSolids;
    }

    /// <summary>
    /// Returns lower-group points along their bottom edges, followed by upper-group points along
    /// their top edges in reverse. The wall's location curve must be a straight line.
    /// </summary>
    public static List<XYZ> GetWallPathPoints(Wall wall, List<Solid> lowerSolids, List<Solid> upperSolids) {
        Line wallLine = (wall.Location as LocationCurve).Curve as Line;
        List<XYZ> endPoints = Enumerable.Range(0, 2).Select(i => wallLine.GetEndPoint(i)).ToList();
        Line unboundLine = wallLine.Clone() as Line;
        unboundLine.MakeUnbound();
        // The plane is horizontal-normal, perpendicular to the wall and through its start point.
        // Each solid is cut to its part on the normal side.
        XYZ planeNormal = wallLine.Direction.CrossProduct(XYZ.BasisZ).Normalize();
        var plane = Plane.CreateByNormalAndOrigin(planeNormal, wallLine.GetEndPoint(0));
        List<XYZ> pathPoints = new List<XYZ>();
        var allSolidList = new List<List<Solid>>() { lowerSolids, upperSolids };
        foreach (var solidList in allSolidList) {
            List<XYZ> groupPoints = new List<XYZ>();
            foreach (var solid in solidList) {
                Solid baseXSolid = BooleanOperationsUtils.CutWithHalfSpace(solid, plane);
                // The face lying on the cutting plane points opposite the plane normal, so this
                // picks the cross-section. If no such face exists, the next line throws.
                PlanarFace sideFace = baseXSolid.Faces.Cast<Face>().Where(p => p is PlanarFace).Cast<PlanarFace>().Where(p => p.FaceNormal.IsAlmostEqualTo(planeNormal.Negate())).FirstOrDefault();
                var curveLoop = sideFace.GetEdgesAsCurveLoops().First().ToList();
                // A line is vertical when its direction crossed with Z has zero length. Removing
                // those leaves only the non-vertical edges of the section.
                var verticalCurves = curveLoop.Where(p => p is Line line && line.Direction.CrossProduct(XYZ.BasisZ).IsZeroLength()).ToList();
                var otherCurves = curveLoop.Except(verticalCurves).ToList();
                BoundingBoxXYZ box = solid.GetBoundingBox();
                double boxMinZ = box.Transform.OfPoint(box.Min).Z;
                double boxMaxZ = box.Transform.OfPoint(box.Max).Z;
                // The lower group uses the bounding-box bottom and the upper group its top. Only
                // edges with both ends within 0.001 of that Z are kept.
                double zLevel = allSolidList.IndexOf(solidList).Equals(0) ? boxMinZ : boxMaxZ;
                otherCurves = otherCurves.Where(p => Math.Abs(p.GetEndPoint(0).Z - zLevel) < 0.001 && Math.Abs(p.GetEndPoint(1).Z - zLevel) < 0.001).ToList();
                var eachPoints = RevitExtensions.DistinctRoundedEnumerable(otherCurves.SelectMany(p => p.Tessellate()), 3);
                // Points are ordered by their parameter on the unbounded wall line, which works as
                // a distance along the wall.
                var sort = eachPoints.OrderBy(p => unboundLine.Project(p).Parameter).ToList();
                groupPoints.AddRange(sort);
            }

            var distinctPoints = RevitExtensions.DistinctRoundedList(groupPoints, 3);
            groupPoints = RevitExtensions.DistinctRoundedEnumerable(distinctPoints.OrderBy(p => unboundLine.Project(p).Parameter), 3);
            // Each end of the group is extended to the vertical line through the matching wall
            // endpoint. The first two points (or the last two) give a direction, and an Overlap
            // result replaces the end point with the intersection. Example: for a wall from
            // (0,0,0) to (10,0,0), first points (0.5,0,0) and (2,0,0) meet the vertical at x=0, so
            // (0.5,0,0) becomes (0,0,0).
            for (int i = 0; i < endPoints.Count; i++) {
                List<XYZ> tempPoint = new List<XYZ>();
                if (i.Equals(0)) {
                    tempPoint = groupPoints.Take(2).ToList();
                } else {
                    tempPoint = groupPoints.Skip(groupPoints.Count - 2).ToList();
                }

                Line revitLine = Line.CreateUnbound(endPoints[i], XYZ.BasisZ);
                XYZ lastPoint = tempPoint.First().Subtract(tempPoint.Last()).Normalize();
                Line moveline = Line.CreateUnbound(tempPoint.First(), lastPoint);
                SetComparisonResult setComparisonResult = RevitCurveIntersector.CompareSet(revitLine, moveline, out IntersectionResultArray intersectionResultArray);
                if (setComparisonResult.Equals(SetComparisonResult.Overlap)) {
                    XYZ lastPoint1 = intersectionResultArray.Cast<IntersectionResult>().First().XYZPoint;
                    if (i.Equals(0)) {
                        groupPoints[i] = lastPoint1;
                    } else {
                        groupPoints[groupPoints.Count - 1] = lastPoint1;
                    }
                }
            }

            var check = allSolidList.IndexOf(solidList);
            // Reversing the upper group makes it run back from the wall's end toward its start, so
            // lower followed by upper forms a loop.
            if (check.Equals(1)) {
                groupPoints.Reverse();
            }

            pathPoints.AddRange(groupPoints);
        }

        var findXYZ = RevitExtensions.DistinctRoundedList(pathPoints, 3);
        int index = 0;
        // The list is treated as cyclic, so the last point is compared with the first. A successor
        // closer than 0.0026 is removed, and the index advances only after a kept pair. Example:
        // for A, B (0.001 from A), C, point B is removed and A is then compared with C.
        while (index < findXYZ.Count) {
            var nextIndex = index.Equals(findXYZ.Count - 1) ? 0 : index + 1;
            var dis = findXYZ[index].DistanceTo(findXYZ[nextIndex]);
            if (dis >= 0.0026) {
                index++;
                continue;
            }
            findXYZ.RemoveAt(nextIndex);
        }

        return findXYZ;
    }
}

internal static class ViewBuilder
{
    /// <summary>
    /// Set useTransaction to false when the caller already has a transaction open.
    /// </summary>
    public static View3D CreateIsolatedView(Document doc, List<Element> elements, bool useTransaction) {
        View3D view = null;
        Transaction transaction = new Transaction(doc);
        if (useTransaction) {
            transaction.Start(StringDecoder.Decode(117542085));
        }
        var viewFamilyType = new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>()
            .FirstOrDefault(p => p.ViewFamily.Equals(ViewFamily.ThreeDimensional));
        view = View3D.CreateIsometric(doc, viewFamilyType.Id);
        view.IsSectionBoxActive = false;
        view.CropBoxActive = false;
        view.CropBoxVisible = false;
        // Detaching the template lets the view's own category and filter settings below take
        // effect.
        view.ViewTemplateId = ElementId.InvalidElementId;
        var filterIds = view.GetFilters();
        // Filters are removed one at a time, so one failure does not stop the rest.
        foreach (var filterId in filterIds)
        {
            try
            {
                view.RemoveFilter(filterId);
            }
            catch { }
        }

        foreach (Element tempEle in elements) {
            if (tempEle.Category != null) {
                view.SetCategoryHidden(tempEle.Category.Id, false);
            }
        }

        List<BuiltInCategory> shownCategories = new List<BuiltInCategory>
        {
            BuiltInCategory.OST_Walls,
            BuiltInCategory.OST_GenericModel
        };

        foreach (var catEnum in shownCategories)
        {
            try
            {
                // A category that cannot be found or changed is skipped through the catch.
                Category cat = Category.GetCategory(doc, catEnum);
                view.SetCategoryHidden(cat.Id, false);
            }
            catch
            {
            }
        }

        view.UnhideElements(elements.Select(p => p.Id).ToList());
        // Regenerating makes the view reflect the visibility changes before it is returned.
        doc.Regenerate();

        if (useTransaction) {
            transaction.Commit();
        }

        return view;
    }

    /// <summary>
    /// Requires the caller's open transaction. Any failure, including a missing transaction, is
    /// silently ignored.
    /// </summary>
    public static void DeleteView(View view) {
        try {
            view.Document.Delete(view.Id);
        } catch (Exception) {
        }
    }

    public static void DeleteViewInTransaction(View view) {
        try {
            // Revit cannot start a transaction while another is open, so inside a caller's
            // transaction this throws and nothing is deleted.
            using (Transaction transaction = new Transaction(view.Document)) {
                transaction.Start(StringDecoder.Decode(117541923));
                view.Document.Delete(view.Id);
                transaction.Commit();
            }
        } catch (Exception) {
        }
    }

    public static View3D CreateSectionBoxView(Document doc, bool hideElements) {
        var viewFamilyType = new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>()
            .FirstOrDefault(p => p.ViewFamily.Equals(ViewFamily.ThreeDimensional));
        View3D isometricView = View3D.CreateIsometric(doc, viewFamilyType.Id);
        isometricView.ViewTemplateId = ElementId.InvalidElementId;
        isometricView.CropBoxActive = false;
        isometricView.CropBoxVisible = false;
        var eps = 0.001;
        // A box 0.002 wide around the origin, so the view shows almost nothing.
        BoundingBoxXYZ sectionBox = new BoundingBoxXYZ {
            Min = new XYZ(-eps, -eps, -eps),
            Max = new XYZ(eps, eps, eps)
        };
        isometricView.SetSectionBox(sectionBox);
        isometricView.IsSectionBoxActive = true;
        if (hideElements) {
            // Scoping the collector to the view lists only elements that the view can display.
            var collector = new FilteredElementCollector(doc, isometricView.Id)
                .WhereElementIsNotElementType().Cast<Element>()
                .Where(p => p.CanBeHidden(isometricView)).ToList();
            try {
                isometricView.HideElements(collector.Select(p => p.Id).ToList());
            } catch (Exception) {
            }
        }
        return isometricView;
    }
}
