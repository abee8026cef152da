/*
 * Holds a global mode flag and helpers for comparing projects and screening cross-line
 * intersections on plan views. A temporary isometric 3D view is made for ray casting and deleted
 * afterwards, so callers need an open transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;
using View = Autodesk.Revit.DB.View;

namespace ML.Common
{
    public static class Data
    {
        public static Mode Mode = Mode.User;
    }


    public static class SubMethods
    {
        /// <summary>
        /// Compares the project's GUIDs.
        /// </summary>
        public static bool CompareDocuments(Document document1, Document document2)
        {
            // Both documents' IFC project-level GUIDs are lower-cased, so the comparison ignores
            // letter case.
            var firstDocument = ExporterIFCUtils.CreateProjectLevelGUID(document1, IFCProjectLevelGUIDType.Project).ToLower();
            var secondDocument = ExporterIFCUtils.CreateProjectLevelGUID(document2, IFCProjectLevelGUIDType.Project).ToLower();
            var result = firstDocument.Equals(secondDocument);
            return result;
        }

        public static List<ML.Entities.CrossLine.CrossLineIntersection>
            RemoveUnderLyingIntersections(List<ML.Entities.CrossLine.CrossLineIntersection> intersectionList, View view)
        {
            var viewPlan = view as ViewPlan;
            // For any view that is not a plan, all intersections are returned unfiltered, as a new
            // list.
            if (viewPlan == null) return intersectionList.ToList();

            var view3d = Create3Dview(view.Document);
            var elevationOfPlan = Elevation(viewPlan);
            var document = view.Document;
            var filteredCollector = new FilteredElementCollector(document, document.ActiveView.Id);
            // ToList runs the filter before the 3D view it casts rays in is deleted below.
            intersectionList = intersectionList.Where(x => 
                IsUnderlie(x, view3d, elevationOfPlan, document, filteredCollector)).ToList();

            document.Delete(view3d.Id);
            return intersectionList;
        }

        private static bool IsViewPlan(View view)
        {
            var viewPlan = view is ViewPlan;
            return viewPlan;
        }

        private static double Elevation(ViewPlan viewPlan)
        {
            var planViewRange = viewPlan.GetViewRange();
            var topClipHeightId = planViewRange.GetLevelId(PlanViewPlane.TopClipPlane);
            var topClipHeightLevel = (viewPlan.Document.GetElement(topClipHeightId) as Level);
            // Without a top clip level, double.MaxValue lets every hit pass the height test.
            if (topClipHeightLevel == null) return double.MaxValue;
            // For example, a level at 10 ft with a 2.5 ft offset gives a top clip of 12.5 ft.
            var topClipHeight = topClipHeightLevel.Elevation + planViewRange.GetOffset(PlanViewPlane.TopClipPlane);
            return topClipHeight;
        }

        private static bool IsUnderlie(ML.Entities.CrossLine.CrossLineIntersection isogypsumIntersection,
            View3D view, double secondElevation, Document document, FilteredElementCollector filteredCollector)
        {
            var firstIntersectionPoint = isogypsumIntersection.Point;

            var categoryFilter = new ElementCategoryFilter(BuiltInCategory.OST_Floors);
            var intersector = new ReferenceIntersector(categoryFilter, FindReferenceTarget.Face, view);
            // Floor faces are found by casting a ray straight up from the intersection point.
            var references = intersector.Find(firstIntersectionPoint, XYZ.BasisZ).ToList();

            var result = references.Any(x => IsLiesAbove(x, secondElevation, document, filteredCollector, firstIntersectionPoint));
            // The intersection is kept only when no floor face qualifies as lying above it.
            return !result;
        }

        private static bool IsLiesAbove(ReferenceWithContext elementReference, double elevation, Document document,
            FilteredElementCollector filteredCollector, XYZ firstIntersectionPoint)
        {
            // Hits above the plan's top clip are ignored, as are hits within 0.01 ft of the start
            // point, such as the floor the contour lies on.
            if (elementReference.GetReference().GlobalPoint.Z > elevation) return false;
            if (elementReference.GetReference().GlobalPoint.DistanceTo(firstIntersectionPoint) < 0.01) return false;
            
            var element = document.GetElement(elementReference.GetReference());
            // The collector is scoped to the active view, so only floors shown in that view count.
            var isDocumentContainsElement = filteredCollector.Any(y => y.Id == element.Id);
            return isDocumentContainsElement;
        }

        private static bool ElementIsVisible(View view, Element element)
        {
            if (view.IsInTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate))
                return true;

            return !element.IsHidden(view);
        }

        private static View3D Create3Dview(Document document)
        {
            var viewFamily =
                (from v in new FilteredElementCollector(document).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>()
                    where v.ViewFamily == ViewFamily.ThreeDimensional
                    select v).FirstOrDefault();

            // Uses the first 3D view family type found in the document.
            var view3d = View3D.CreateIsometric(document, viewFamily.Id);
            return view3d;
        }
    }
}
