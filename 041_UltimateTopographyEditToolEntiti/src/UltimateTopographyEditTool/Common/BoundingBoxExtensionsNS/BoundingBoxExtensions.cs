/*
 * Merges the view-specific bounding boxes of several elements into one box that spans them all,
 * using either a given view or the document's active view.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Common.BoundingBoxExtensionsNS
{
    public static class BoundingBoxExtensions
    {
        #region METHODS
        #region PUBLIC

        public static BoundingBoxXYZ GetElementsCommonBox(Document doc, IList<Element> groupsInModel)
        {
            var insView = doc.ActiveView;
            return GetElementsCommonBox(groupsInModel, insView);
        }

        public static BoundingBoxXYZ GetElementsCommonBox(IList<Element> groupsInModel, View insView)
        {
            // Elements with no category or no box in the view are skipped; if none remain,
            // Aggregate throws InvalidOperationException.
            var boundingBoxes = groupsInModel.Where(e => e.Category is not null)
                .Select(e => e.get_BoundingBox(insView))
                .Where(x => x is not null);

            return boundingBoxes.Aggregate((a, b) =>
            {
                // The first box is widened in place and returned.
                ExpandToContain(a, b);
                return a;
            });
        }
        #endregion

        #region PRIVATE
        private static void ExpandToContain(this BoundingBoxXYZ bb, XYZ p)
        {
            // Each axis is widened on its own, e.g. Min (0,0,0) and Max (1,1,1) with p (-1,2,3)
            // become Min (-1,0,0) and Max (1,2,3).
            bb.Min = new(Math.Min(bb.Min.X, p.X), Math.Min(bb.Min.Y, p.Y), Math.Min(bb.Min.Z, p.Z));
            bb.Max = new(Math.Max(bb.Max.X, p.X), Math.Max(bb.Max.Y, p.Y), Math.Max(bb.Max.Z, p.Z));
        }

        private static void ExpandToContain(this BoundingBoxXYZ bb, BoundingBoxXYZ other)
        {
            bb.ExpandToContain(other.Min);
            bb.ExpandToContain(other.Max);
        }
        #endregion
        #endregion
    }
}
