using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace UltimateTopographyEditTool.Common.BoundingBoxExtensionsNS {


    /// <summary>
    /// Revit bounding-box helpers.
    /// </summary>
    public static class BoundingBoxExtensions {
        /// <summary>
        /// Gets the boundingbox of the active view that contains all elements of a section in the model.
        /// </summary>
        /// <param name="doc">current document</param>
        /// <returns>
        /// Boundingbox containing all elements of section in the model document.
        /// </returns>
        public static BoundingBoxXYZ GetElementsCommonBox(
                              Document doc, IList<Element> groupsInModel ) {
            // Uses the active view's boxes, so the result depends on which view is current.
            View view = doc.ActiveView;

            return GetElementsCommonBox( groupsInModel, view );
        }

        public static BoundingBoxXYZ GetElementsCommonBox(
                              IList<Element> groupsInModel, View insView ) {

            // Throws if no element passes IsFance or none has a box in the view, because Aggregate
            // needs at least one item.
            return groupsInModel
                        .Where( elem => elem.IsFance() )
                        .Select( elem => elem.get_BoundingBox( insView ) )
                        .Where( bb => bb != null )
                        .Aggregate( ( BB1, BB2 ) => { BB1.Expand( BB2 ); return BB1; } );
        }

        /// <summary>
        /// Expands boundingbox
        /// </summary>
        private static void Expand( this BoundingBoxXYZ bb, XYZ pt ) {
            bb.Min = new XYZ( System.Math.Min( bb.Min.X, pt.X ),
                              System.Math.Min( bb.Min.Y, pt.Y ),
                              System.Math.Min( bb.Min.Z, pt.Z ) );
            bb.Max = new XYZ( System.Math.Max( bb.Max.X, pt.X ),
                              System.Math.Max( bb.Max.Y, pt.Y ),
                              System.Math.Max( bb.Max.Z, pt.Z ) );
        }

        private static void Expand( this BoundingBoxXYZ bb, BoundingBoxXYZ inBox ) {
            // Expanding by both corners covers the whole box, provided the box has no transform.
            Expand( bb, inBox.Min );
            Expand( bb, inBox.Max );
        }

    }
}
