/*
 * Narrows point cloud samples to what the view shows: by the section box of a 3D view, by the crop
 * box, and by a plan view's range. These run in that order, and each receives the previous step's
 * output. Each step runs only when its flag on the analysis is set. A step returns its input
 * unchanged when the input is empty or the view lacks that setting. The result is always a
 * materialized list.
 */
using Autodesk.Revit.DB;
using PointCloudAnalyzer.Analysis;
using System.Collections.Generic;
using System.Linq;
namespace PointCloudAnalyzer.Filtration
{
    public class ViewPointFilter
    {
        private Document _doc;

        private View _view;

        /// <summary>
        /// Its three filtering flags are read on every Filtration call, so changing them affects
        /// later calls.
        /// </summary>
        public PointCloudAnalysis Analysis;

        public ViewPointFilter(PointCloudAnalysis analysis, View view)
        {
            // Levels are looked up in the view's own document.
            _doc = view.Document;
            _view = view;
            Analysis = analysis;
        }

        /// <summary>
        /// This function returns point cloud sample after filtering of points by
        /// SectionBox
        /// CropBox
        /// ViewRange
        /// </summary>
        /// <param name="points">IEnumerable of points</param>
        /// <returns></returns>
        public List<XYZ> Filtration(IEnumerable<XYZ> points)
        {
            // An empty input returns an empty list with no view queries.
            if (!points.Any()) return points.ToList();

            if (Analysis.SectionBoxFiltering)
                points = SectionBoxFiltration(points);

            if (Analysis.CropBoxFiltering)
                points = CropBoxFiltration(points);

            if (Analysis.ViewRangeFiltering)
                points = ViewRangeFiltration(points);

            return points.ToList();
        }

        private List<XYZ> SectionBoxFiltration(IEnumerable<XYZ> pts)
        {
            if (!pts.Any()) return pts.ToList();

            View3D view3D = _view as View3D;

            // Views other than 3D views, and 3D views without an active section box, pass all
            // points through.
            if (view3D == null
                || !view3D.IsSectionBoxActive) return pts.ToList();

            BoundingBoxXYZ sectionBox = view3D.GetSectionBox();

            if (sectionBox == null) return pts.ToList();

            pts = pts.Where(o => o.IsInBoundingBox(sectionBox)).ToList();

            return pts.ToList();
        }

        private List<XYZ> CropBoxFiltration(IEnumerable<XYZ> pts)
        {
            if (!pts.Any()) return pts.ToList();

            if (_view.CropBoxActive)
            {
                Solid cropBoxSolid = SolidFactory.CreateBoxSolid(_view.CropBox);
                if (cropBoxSolid != null)
                {
                    // The Where is lazy and runs when ToList is called below; if no solid is
                    // built, nothing is removed.
                    pts = pts.Where(o => o.IsInSolid(cropBoxSolid));
                }
            }

            return pts.ToList();
        }

        private List<XYZ> ViewRangeFiltration(IEnumerable<XYZ> pts)
        {
            if (!pts.Any()) return pts.ToList();

            // Only plan views are filtered here; every other view returns its points unchanged.
            ViewPlan viewPlan = _view as ViewPlan;
            if (viewPlan != null)
            {
                PlanViewRange viewRange = viewPlan.GetViewRange();
                // A bound whose level cannot be found stays open. For example, a missing bottom
                // level keeps every point up to the cut plane.
                double bottomZ = double.MinValue, topZ = double.MaxValue;

                // The band runs from the bottom clip plane up to the cut plane; the top clip plane
                // and view depth are not used.
                ElementId bottomLevelId = viewRange.GetLevelId(PlanViewPlane.BottomClipPlane);

                Level bottomLevel = _doc.GetElement(bottomLevelId) as Level;
                if (bottomLevel != null)
                {
                    var bottomOffset = viewRange.GetOffset(PlanViewPlane.BottomClipPlane);
                    bottomZ = bottomLevel.Elevation + bottomOffset;
                }

                ElementId cutLevelId = viewRange.GetLevelId(PlanViewPlane.CutPlane);

                Level cutLevel = _doc.GetElement(cutLevelId) as Level;
                if (cutLevel != null)
                {
                    var cutOffset = viewRange.GetOffset(PlanViewPlane.CutPlane);
                    topZ = cutLevel.Elevation + cutOffset;
                }

                // This swap keeps the band valid when the cut plane lies below the bottom plane.
                // For example, topZ 2 and bottomZ 5 become the band 2 to 5.
                if (topZ < bottomZ)
                {
                    var tmp = topZ;
                    topZ = bottomZ;
                    bottomZ = tmp;
                }

                // Both bounds are inclusive. For example, a bottom level at 0 with offset -1 and a
                // cut level at 0 with offset 4 keep points with Z from -1 to 4.
                pts = pts.Where(pt => pt.Z >= bottomZ && pt.Z <= topZ);
            }
            return pts.ToList();
        }
    }
}
