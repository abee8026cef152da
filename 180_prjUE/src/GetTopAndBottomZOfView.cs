using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace prjUE
{
    /// <summary>
    /// The height range of a set of elements in a view, from which the ground is searched downward.
    /// </summary>
    public static class GetTopAndBottomZOfView
    {
        /// <summary>
        /// The highest top and the lowest bottom of the elements' boxes in the view; 0 and 0 when
        /// none has a box there.
        /// </summary>
        public static void Run(View3D view, IList<ElementId> elementIds, out double top, out double bottom)
        {
            top = double.MinValue;
            bottom = double.MaxValue;
            foreach (ElementId id in elementIds)
            {
                BoundingBoxXYZ box = view.Document.GetElement(id)?.get_BoundingBox(view);
                if (box == null)
                    continue;
                top = System.Math.Max(top, box.Max.Z);
                bottom = System.Math.Min(bottom, box.Min.Z);
            }
            if (top < bottom)
            {
                top = 0;
                bottom = 0;
            }
        }
    }
}
