/*
 * Maps each MainMode to a pair of WPF user controls, one for the upper panel and one for the lower
 * panel, and hands that pair to the main view model manager when the mode changes. Init builds
 * every control once and stores it, so later switches reuse the same instances and any state they
 * hold. SetViews looks up the pair, attaches the view models that the view model manager returns
 * for that mode, and passes both controls on. Init must run before SetViews has any effect.
 */
using System.Windows;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Common.PathGetter;
using UltimateTopographyEditTool.Entities.ControlsCollection;
using UltimateTopographyEditTool.Entities.CurveDrawerEditSketchNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.MainViewModelManagerNS;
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
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SlopePath.Down;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SlopePath.Up;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.Simplify.Down;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.Simplify.Up;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SplitLine.Down;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SplitLine.Up;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.StartView.Up;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SurfaceFromEdge.Down;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SurfaceFromEdge.Up;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewModelManagerNS;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewSetterNS;

internal class ViewSetter : IViewSetter
{
    private readonly IMainViewModelManager _mainViewModelManager;
    private readonly IViewModelManager _viewModelManager;
    private readonly ICurveDrawerEditSketch _curveDrawerEditSketch;
    /// <summary>
    /// Stays null until Init runs; each entry holds the upper control and the lower control for one
    /// mode.
    /// </summary>
    private Dictionary<MainMode, (System.Windows.Controls.UserControl uppper,
        System.Windows.Controls.UserControl lower)> _dict;

    public ViewSetter(IMainViewModelManager mainViewModelManager, IViewModelManager viewModelManager, ICurveDrawerEditSketch curveDrawerEditSketch)
    {
        _mainViewModelManager = mainViewModelManager;
        _viewModelManager = viewModelManager;
        _curveDrawerEditSketch = curveDrawerEditSketch;
    }

    public void SetViews(MainMode mainMode)
    {

        // Before Init the table is null, so the call is ignored and the panels already shown stay
        // in place.
        if (_dict is null)
            return;


        // A mode with no entry leaves both panels unchanged rather than throwing.
        if (!_dict.ContainsKey(mainMode))
            return;


        var tuple = _dict[mainMode];
        // Item1 is the view model for the upper control and Item2 the one for the lower control;
        // each is applied only to its matching control.
        var viewModels = _viewModelManager.GetViewModel(mainMode);

        if (tuple.uppper is not null)
        {
            // A null view model does not clear the binding: the control keeps whatever DataContext
            // an earlier switch gave it.
            if (viewModels.Item1 is not null)
                tuple.uppper.DataContext = viewModels.Item1;
        }


        if (tuple.lower is not null)
        {
            if (viewModels.Item2 is not null)
                tuple.lower.DataContext = viewModels.Item2;
        }

        // Both controls are passed on even when one of them is null, so the manager receives the
        // null as it is.
        _mainViewModelManager.SetUpperControl(tuple.uppper);
        _mainViewModelManager.SetDownControl(tuple.lower);

    }

    public void Init()
    {
        // These controls come from the curve drawer: index 0 becomes the upper control and index 1
        // is wrapped in the lower view, so the list needs at least two items.
        var editSketchControls = _curveDrawerEditSketch.GetControls();

        // Calling Init again replaces every control with a new instance and drops any state held
        // by the old ones; StartView and SelectTopoPoints each get their own
        // PointSelectionDownView instance.
        _dict = new Dictionary<MainMode, (System.Windows.Controls.UserControl uppper, System.Windows.Controls.UserControl lower)>()
        {
            { MainMode.StartView , (new StartView(), new PointSelectionDownView()) },
            { MainMode.SelectTopoPoints,(new PointsSelectionUpperView(), new PointSelectionDownView()) },
            { MainMode.AddPoints , (new AddPointsUpView() ,new AddPointsDownView()) },
            { MainMode.AddFaces,(new AddFacesUpView(), new AddFacesDownView()) },
            { MainMode.SlopePathCalc,(new SlopePathUpView(), new  SlopePathDownView()) },
            { MainMode.InsertMidPoints , (new InsertMidPointsUpView() , new InsertMidPointsDownView()) },
            { MainMode.SurfaceFromEdge , (new SurfaceFromEdgeUpView() , new SurfaceFromEdgeDownView()) },
            { MainMode.AddLine, (new AddLineUpView(), new AddLineDownView() ) },
            { MainMode.MatchReferenceSurface , (new MatchReferenceSurfaceUpView() , new MatchReferenceSurfaceDownView()) },
            { MainMode.SplitLine , (new SplitLineUpView() , new SplitLineDownView()) },
            { MainMode.Simplify , (new SimplifyUpView() , new SimplifyDownView()) },
            { MainMode.EditSketch, (editSketchControls[0] , new EditSketchDownView(editSketchControls[1])) }
        };
    }
}
