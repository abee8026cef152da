/*
 * Zooms an open Revit view to the combined extent of given elements by merging their per-view
 * bounding boxes into one outline.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RevitLegendGenerator.Entities.UI;

public class RevitLegendView : ILegendView {
    public RevitLegendView() { }
    
    public void ZoomToLegendComponents(UIDocument uiDocument, ElementId viewId, IEnumerable<ElementId> components) {
        // If the view is not open in the UI there is nothing to zoom, so the method returns
        // without touching the document.
        var uiView = uiDocument.GetOpenUIViews().FirstOrDefault(ui => ui.ViewId == viewId);
        if (uiView == null) {
            return;
        }

        var outline = CalculateOutline((View) uiDocument.Document.GetElement(viewId), components);
        uiView.ZoomAndCenterRectangle(outline.MinimumPoint, outline.MaximumPoint);
    }
    
    /// <summary>
    /// Aggregate has no seed, so an empty id sequence throws InvalidOperationException. Otherwise
    /// outlines are combined pairwise with AddOutline.
    /// </summary>
    private static Outline CalculateOutline(View view, IEnumerable<ElementId> ids) {
        return ids
            .Select(id => GetOutline(view, id))
            .Aggregate((o1, o2) => o1.AddOutline(o2));
    }
    
    private static Outline GetOutline(View view, ElementId id) {
        var cropBox = view.Document.GetElement(id).get_BoundingBox(view);
        return new Outline(cropBox.Min, cropBox.Max);
    }
}
