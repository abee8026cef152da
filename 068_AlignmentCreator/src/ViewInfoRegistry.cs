using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Timers;
using AlignmentCreator.Common.Data.Entities.AlignmentData;
using AlignmentCreator.Common.Modes.EditMode.Management;
using AlignmentCreator.Extensions;
using AlignmentCreator.MVVM.ViewModels.EditModeViewModels;

internal static partial class ViewInfoRegistry
{
    /// <summary>
    /// Shared across the session and read by ViewZoomFilter to find stored zoom data by view id.
    /// </summary>
    public static List<ViewInfo> ViewInfos = new List<ViewInfo>();

    /// <summary>
    /// Replaces the stored list with the zoom state of the given views; a null or empty list means
    /// all open views of the document. A view that fails any step is left out.
    /// </summary>
    public static void SetupUIViewZoomCorners(UIDocument uiDocument, IList<UIView> views)
    {
        ViewInfos = new List<ViewInfo>();
        if (!views?.Any() ?? true)
            views = uiDocument.GetOpenUIViews();
        foreach (UIView uiView in views)
        {
            try
            {
                var view = uiDocument.Document.GetElement(uiView.ViewId) as View;
                ViewInfo viewInfo = view is ViewPlan ? new ViewPlanInfo() : new ViewInfo();
                viewInfo.UIView = uiView;
                viewInfo.ViewCorners = uiView.GetZoomCorners();
                viewInfo.CornerDistance = viewInfo.ViewCorners.First().DistanceTo(viewInfo.ViewCorners.Last());
                viewInfo.View = view;
                viewInfo.ViewDirection = view.ViewDirection;
                ViewInfos.Add(viewInfo);
            }
            catch (Exception)
            {
            }
        }
    }
}
