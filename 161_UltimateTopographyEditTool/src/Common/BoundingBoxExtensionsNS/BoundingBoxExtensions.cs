/*
 * Computes one axis-aligned box that encloses the bounding boxes of several elements in a view.
 * Elements without a category and elements whose box in the view is null are dropped. The
 * remaining boxes are folded together by widening the first one, corner by corner.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace UltimateTopographyEditTool.Common.BoundingBoxExtensionsNS
{
    public static class BoundingBoxExtensions
    {
        /// <summary>
        /// Measures the elements in the document's active view.
        /// </summary>
        public static BoundingBoxXYZ GetElementsCommonBox(this Document doc, IList<Element> groupsInModel)
        {
            var view = doc.ActiveView;
            return GetElementsCommonBox(groupsInModel, view);
        }

        public static BoundingBoxXYZ GetElementsCommonBox(this IList<Element> groupsInModel, View insView)
        {
            // If no element yields a box, the Aggregate call below has no seed and throws
            // InvalidOperationException.
            var points = groupsInModel.Where(e => e.Category != null)
                                      .Select(e => e.get_BoundingBox(insView))
                                      .Where(x => x != null);

            // MinMax bounding box with Linq aggregation
            return points.Aggregate((a, b) =>
            {
                // The first box is widened in place and returned. Example: a from (0,0,0) to
                // (1,1,1) and b from (-1,2,0) to (0,3,5) give (-1,0,0) to (1,3,5).
                a.ExpandToContain(b);
                return a;
            });
        }




        static void ExpandToContain(this BoundingBoxXYZ bb, XYZ p)
        {
            bb.Min = new XYZ(Math.Min(bb.Min.X, p.X),
                             Math.Min(bb.Min.Y, p.Y),
                             Math.Min(bb.Min.Z, p.Z));
            bb.Max = new XYZ(Math.Max(bb.Max.X, p.X),
                             Math.Max(bb.Max.Y, p.Y),
                             Math.Max(bb.Max.Z, p.Z));
        }

        private static void ExpandToContain(this BoundingBoxXYZ bb, BoundingBoxXYZ other)
        {
            ExpandToContain(bb, other.Min);
            ExpandToContain(bb, other.Max);
        }
    }
}
