/*
 * Makes sure a document shows a usable view. ActivateSupportedView keeps the active graphical view
 * if IsViewSupported accepts it. Otherwise it asks GetFirstAvailableView, which prefers an already
 * open view and falls back to any candidate view in the document, ranked by view type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal static partial class ViewExtensions
{
    private static readonly HashSet<ViewType> SupportedViewTypes = new HashSet<ViewType>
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
    /// Maps each supported type to its position when the set is enumerated, giving one sort key per
    /// view type.
    /// </summary>
    private static readonly Dictionary<ViewType, int> ViewTypeOrder = SupportedViewTypes
        .Select((type, order) => new { Type = type, Order = order })
        .ToDictionary(p => p.Type, p => p.Order);

    public static bool IsViewSupported(this View view)
    {
        // Null, no longer valid or template views are rejected before the type check.
        if (!(view?.IsValidObject ?? false) || view.IsTemplate)
        {
            return false;
        }

        return SupportedViewTypes.Contains(view.ViewType);
    }

    public static View GetFirstAvailableView(this UIDocument uiDocument)
    {
        if (!(uiDocument?.IsValidObject ?? false))
        {
            return null;
        }

        // Open UI views are tried first. Each one may resolve to null rather than a View, and
        // IsOpenViewUsable decides which of the results qualify.
        View view = uiDocument.GetOpenUIViews()
            .Select(uiView => uiDocument.Document.GetElement(uiView.ViewId) as View)
            .Where(IsOpenViewUsable)
            .FirstOrDefault();

        if (view == null)
        {
            // The whole document is searched only when no open view qualifies, and this result can
            // still be null.
            view = new FilteredElementCollector(uiDocument.Document)
                .OfClass(typeof(View))
                .Cast<View>()
                .Where(IsCandidateView)
                .OrderBy(GetViewOrder)
                .FirstOrDefault();
        }

        return view;
    }

    public static void ActivateSupportedView(this UIDocument uiDocument)
    {
        try
        {
            if (!(uiDocument?.IsValidObject ?? false))
            {
                return;
            }

            // A null or unsupported active graphical view triggers the switch; any exception from
            // the lookup or from setting ActiveView is swallowed by the empty catch.
            if (!(uiDocument?.ActiveGraphicalView?.IsViewSupported() ?? false))
            {
                uiDocument.ActiveView = uiDocument.GetFirstAvailableView();
            }
        }
        catch (Exception)
        {
        }
    }
}
