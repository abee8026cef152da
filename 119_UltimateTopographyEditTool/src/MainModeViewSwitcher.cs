/*
 * Switches the tool window between its main modes, each shown as a pair of controls: an upper view
 * and a lower view. ResetMode builds fresh control instances for every listed mode. SetMode looks
 * up the pair for a mode, binds each control to the matching view model from the settings store,
 * then hands the upper control to SetView and the lower control to ShowView. SetMode does nothing
 * until ResetMode has run at least once.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddFaces.Down;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddFaces.Up;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddLine.Down;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddLine.Up;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddPoints.Down;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddPoints.Up;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.EditSketch.Down;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.InsertMidPoints.Down;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.InsertMidPoints.Up;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.MatchReferenceSurface.Down;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.MatchReferenceSurface.Up;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.PointSelectionView.Down;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.PointSelectionView.Up;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.Simplify.Down;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.Simplify.Up;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SlopePath.Down;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SlopePath.Up;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SplitLine.Down;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SplitLine.Up;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.StartView.Up;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SurfaceFromEdge.Down;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SurfaceFromEdge.Up;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class MainModeViewSwitcher : IModeController
{
    private readonly IToolViewController viewController;
    private readonly ISettingsStore settingsStore;
    private readonly IAppHost appHost;
    /// <summary>
    /// Null until ResetMode runs. Each call replaces it with new control instances, so earlier
    /// controls and their data contexts are dropped.
    /// </summary>
    private Dictionary<MainMode, (UserControl, UserControl)> viewsByMode;

    public MainModeViewSwitcher(IToolViewController controller, ISettingsStore store, IAppHost host)
    {
        viewController = controller;
        settingsStore = store;
        appHost = host;
    }

    public void SetMode(MainMode mode)
    {
        if (viewsByMode == null)
            return;

        // A mode absent from the map is ignored silently, leaving the current views on screen.
        if (!viewsByMode.ContainsKey(mode))
            return;

        var views = viewsByMode[mode];
        // Returns a pair of view models in the same upper, lower order as the views.
        var viewModels = settingsStore.GetSetting(mode);

        // A missing view model leaves the control's existing DataContext in place rather than
        // clearing it.
        if (views.Item1 != null && viewModels.Item1 != null)
            views.Item1.DataContext = viewModels.Item1;

        if (views.Item2 != null && viewModels.Item2 != null)
            views.Item2.DataContext = viewModels.Item2;

        // Both controls are passed even when one is null; what SetView and ShowView do with null
        // is up to the view controller.
        viewController.SetView(views.Item1);
        viewController.ShowView(views.Item2);
    }

    public void ResetMode()
    {
        // The edit-sketch controls come from the host, which must return at least two: index 0 is
        // the upper view and index 1 is wrapped by EditSketchDownView.
        var editViews = appHost.GetEditSketchViews();

        // Start and PickPoints each get their own PointSelectionDownView instance, so the two
        // modes never share a lower control.
        viewsByMode = new Dictionary<MainMode, (UserControl, UserControl)>
        {
            { MainMode.Start, (new StartView(), new PointSelectionDownView()) },
            { MainMode.PickPoints, (new PointsSelectionUpperView(), new PointSelectionDownView()) },
            { MainMode.AddPoints, (new AddPointsUpView(), new AddPointsDownView()) },
            { MainMode.AddFace, (new AddFacesUpView(), new AddFacesDownView()) },
            { MainMode.SlopePath, (new SlopePathUpView(), new SlopePathDownView()) },
            { MainMode.InsertMidPoints, (new InsertMidPointsUpView(), new InsertMidPointsDownView()) },
            { MainMode.SurfaceFromEdge, (new SurfaceFromEdgeUpView(), new SurfaceFromEdgeDownView()) },
            { MainMode.AddLines, (new AddLineUpView(), new AddLineDownView()) },
            { MainMode.MatchReferenceSurface, (new MatchReferenceSurfaceUpView(), new MatchReferenceSurfaceDownView()) },
            { MainMode.SplitLine, (new SplitLineUpView(), new SplitLineDownView()) },
            { MainMode.Simplify, (new SimplifyUpView(), new SimplifyDownView()) },
            { MainMode.EditSketch, (editViews[0], new EditSketchDownView(editViews[1])) }
        };
    }
}
