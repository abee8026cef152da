/*
 * Picks a view that can show graphics and makes it active when the current one cannot. A view
 * qualifies when it is a valid, non-template view whose type is in a fixed set. Open UI views are
 * searched first. If none qualifies, all views in the document are collected and ranked by an
 * index taken from that set.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Terracing.Extensions
{
    internal static class Extensions
    {
        private static readonly HashSet<ViewType> _graphicalViewTypes = new HashSet<ViewType>
        {
            ViewType.ThreeD,
            ViewType.FloorPlan,
            ViewType.Section,
            ViewType.CeilingPlan,
            ViewType.AreaPlan,
            ViewType.Elevation,
            ViewType.Legend,
            ViewType.DraftingView,
            ViewType.EngineeringPlan,
            ViewType.Detail,
            ViewType.Walkthrough
        };

        /// <summary>
        /// Each listed type gets the index at which the set enumerates it, and this index is used
        /// as a sort key.
        /// </summary>
        private static readonly Dictionary<ViewType, int> _viewsOrder = _graphicalViewTypes
            .Select((t, i) => new { t, i }).ToDictionary(x => x.t, x => x.i);

        public static bool IsGraphicalView(this View view)
        {
            // Null or invalid views and templates are rejected before the type is checked.
            if (view?.IsValidObject != true || (view.IsTemplate))
            {
                return false;
            }

            return _graphicalViewTypes.Contains(view.ViewType);
        }

        public static View GetGraphicalView(this UIDocument uidoc)
        {
            if (uidoc?.IsValidObject != true)
            {
                return null;
            }

            // GetElement with "as View" can yield null, but IsGraphicalView is an extension method
            // and returns false for null, so those entries are dropped.
            var view =
                uidoc
                    .GetOpenUIViews()
                    .Select(x => uidoc.Document.GetElement(x.ViewId) as View)
                    .Where(x => x.IsGraphicalView())
                    .FirstOrDefault();
            // Only reached when no open view qualifies. Any type missing from the index map would
            // sort last through int.MaxValue, but the filter admits only listed types.
            if (view == null)
            {
                var views = new FilteredElementCollector(uidoc.Document).OfClass(typeof(View)).Cast<View>().Where(x => x.IsGraphicalView());

                var ordered = views.OrderBy(x => _viewsOrder.TryGetValue(x.ViewType, out int order) ? order : int.MaxValue);

                view = ordered.FirstOrDefault();
            }

            return view;
        }

        /// <summary>
        /// Leaves the active view alone when it already qualifies. Any exception from switching
        /// views is swallowed, so failure leaves the current view unchanged.
        /// </summary>
        public static void SetGraphicalView(this UIDocument uidoc)
        {
            try
            {
                if (uidoc?.IsValidObject != true)
                {
                    return;
                }

                if (uidoc?.ActiveGraphicalView?.IsGraphicalView() != true)
                {
                    uidoc.ActiveView = uidoc.GetGraphicalView();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
