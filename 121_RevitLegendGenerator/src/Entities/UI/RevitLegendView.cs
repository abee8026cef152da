/*
 * Zooms an open view to fit a set of legend components. It measures each element's bounding box in
 * that view, merges the boxes into one outline, and asks the matching open UI view to zoom and
 * centre on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RevitLegendGenerator.Entities.UI
{
    public class RevitLegendView : ILegendView
    {
        public void ZoomToLegendComponents(UIDocument uiDocument, ElementId viewId, IEnumerable<ElementId> components)
        {
            // Only views currently open in the UI can zoom; if the view is not open, the call does
            // nothing.
            var uiView = uiDocument.GetOpenUIViews().FirstOrDefault(uv => uv.ViewId.Equals(viewId));
            if (uiView == null) return;
            var outline = GetObjectsOutline(
                (View) uiDocument.Document.GetElement(viewId),
                components);
            uiView.ZoomAndCenterRectangle(outline.MinimumPoint, outline.MaximumPoint);
        }

        private static Outline GetObjectsOutline(View view, IEnumerable<ElementId> ids)
        {
            // The boxes are merged by taking the per-axis minimum and maximum. For example,
            // (0,0,0)-(1,1,0) and (2,-1,0)-(3,0,0) merge to (0,-1,0)-(3,1,0). Aggregate with no
            // seed throws InvalidOperationException when ids is empty.
            return ids.Select(id => GetObjectOutline(view, id)).Aggregate((o1, o2) =>
                new Outline(
                    new XYZ(Math.Min(o1.MinimumPoint.X, o2.MinimumPoint.X),
                        Math.Min(o1.MinimumPoint.Y, o2.MinimumPoint.Y),
                        Math.Min(o1.MinimumPoint.Z, o2.MinimumPoint.Z)),
                    new XYZ(Math.Max(o1.MaximumPoint.X, o2.MaximumPoint.X),
                        Math.Max(o1.MaximumPoint.Y, o2.MaximumPoint.Y),
                        Math.Max(o1.MaximumPoint.Z, o2.MaximumPoint.Z))
                ));
        }

        private static Outline GetObjectOutline(View view, ElementId id)
        {
            // The bounding box is taken in the given view, so it matches what that view displays.
            var bbox = view.Document.GetElement(id).get_BoundingBox(view);
            return new Outline(bbox.Min, bbox.Max);
        }
    }
}
