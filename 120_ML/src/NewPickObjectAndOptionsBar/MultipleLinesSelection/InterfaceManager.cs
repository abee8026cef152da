using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace ML.NewPickObjectAndOptionsBar.MultipleLinesSelection
{
    using View = Autodesk.Revit.DB.View;

    /// <summary>
    /// Highlights the lines of a chain being picked in every open view of the document, in the host's
    /// selection colour (as the draw-line InterfaceManager falls back to it).
    /// </summary>
    public class InterfaceManager
    {
        private IList<View> _views = new List<View>();
        private readonly Color _highlightColor = new Color(0, 59, 186);

        public void Init(UIApplication uiapp)
        {
            var uidoc = uiapp.ActiveUIDocument;
            _views = uidoc.GetOpenUIViews()
                .Select(uiView => uidoc.Document.GetElement(uiView.ViewId))
                .OfType<View>()
                .ToList();
        }

        /// <summary>
        /// A picked line: drawn in the highlight colour.
        /// </summary>
        public void SetHighlightingSettings(ElementId id)
        {
            foreach (var view in _views.Where(v => v.AreGraphicsOverridesAllowed()))
            {
                var settings = view.GetElementOverrides(id);
                settings.SetProjectionLineColor(_highlightColor);
                view.SetElementOverrides(id, settings);
            }
        }

        /// <summary>
        /// A line of the chain under the cursor: drawn wide in the highlight colour.
        /// </summary>
        public void SetPreHighlightOverrides(ElementId id)
        {
            foreach (var view in _views.Where(v => v.AreGraphicsOverridesAllowed()))
            {
                var settings = view.GetElementOverrides(id);
                settings.SetProjectionLineColor(_highlightColor);
                settings.SetProjectionLineWeight(4);
                view.SetElementOverrides(id, settings);
            }
        }
    }
}
