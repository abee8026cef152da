/*
 * Builds one pair of upper and lower UserControls for each MainMode, then on each mode switch
 * binds the matching view models to that pair and hands both controls to the main view model
 * manager. Init must run before SetViews, because SetViews does nothing while the table is null.
 * The controls are created once in Init and reused, so each switch to a mode only reassigns the
 * DataContext of existing instances. The EditSketch pair is the exception: it is built from
 * controls supplied by the curve drawer instead of new views.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using UltimateTopographyEditTool.Common.EnumsNS;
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
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SlopePath.Down;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SlopePath.Up;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.Simplify.Down;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.Simplify.Up;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SplitLine.Down;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SplitLine.Up;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.StartView.Up;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SurfaceFromEdge.Down;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SurfaceFromEdge.Up;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.PointSelectionView.Down;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.PointSelectionView.Up;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewModelManagerNS;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewSetterNS
{
    class ViewSetter : IViewSetter
    {
        readonly IMainViewModelManager _mainViewModelManager; //управляет основными видами отображения.
        readonly IViewModelManager _viewModelManager; //управляет ViewModel для всех видов окон
        readonly ICurveDrawerEditSketch _curveDrawerEditSketch; //управляет различными оболочками для редактирования скетчей
        /// <summary>
        /// Null until Init runs. Each key maps to an (upper, lower) tuple of controls. A MainMode
        /// value that has no entry here is ignored by SetViews.
        /// </summary>
        Dictionary<MainMode, (UserControl upper, UserControl lower)> _dict;

        public ViewSetter(IMainViewModelManager mainViewModelManager, 
                          IViewModelManager viewModelManager,
                          ICurveDrawerEditSketch curveDrawerEditSketch)
        {
            _mainViewModelManager = mainViewModelManager;
            _viewModelManager = viewModelManager;
            _curveDrawerEditSketch = curveDrawerEditSketch;
        }

        /// <summary>
        /// инициализация удобного словаря для составления пары верхнего и нижнего
        /// окон и сэтов соответствующих ViewModel
        /// </summary>
        public void Init()
        {
            // Index 0 becomes the EditSketch upper control and index 1 is wrapped inside
            // EditSketchDownView, so the list must hold at least two items or the indexing in the
            // initializer throws.
            IList<UserControl> controls = _curveDrawerEditSketch.GetControls();
            // Calling Init again replaces every view with a fresh instance and drops the old ones.
            // Start and PickPoints each get their own PointSelectionDownView instance rather than
            // sharing one.
            _dict = new()
            {
                {MainMode.Start, new (new StartView(), new PointSelectionDownView()) },
                { MainMode.PickPoints, new (new PointsSelectionUpperView(), new PointSelectionDownView())},
                { MainMode.AddPoints, new (new AddPointsUpView(), new AddPointsDownView())},
                { MainMode.AddFace, new (new AddFacesUpView(), new AddFacesDownView())},
                { MainMode.SlopePath, new (new SlopePathUpView(), new SlopePathDownView())},
                { MainMode.InsertMidPoints, new (new InsertMidPointsUpView(), new InsertMidPointsDownView())},
                { MainMode.SurfaceFromEdge, new (new SurfaceFromEdgeUpView(), new SurfaceFromEdgeDownView())},
                { MainMode.AddLines, new (new AddLineUpView(), new AddLineDownView())},
                { MainMode.MatchReferenceSurface, new (new MatchReferenceSurfaceUpView(), new MatchReferenceSurfaceDownView())},
                { MainMode.SplitLine, new (new SplitLineUpView(), new SplitLineDownView())},
                { MainMode.Simplify, new (new SimplifyUpView(), new SimplifyDownView())},
                { MainMode.EditSketch, new (controls[0], new EditSketchDownView(controls[1]))}
            };

        }

        /// <summary>
        /// Основной метод, устанавливает правильный набор View, путём присваивания констекста
        /// и активации соответствующих окон.
        /// </summary>
        /// <param name="mainMode">Идентификация текущего режима программы</param>
        public void SetViews(MainMode mainMode)
        {
            // Before Init, or for a mode with no entry, the method returns without touching the
            // displayed controls.
            if (_dict == null) { return; }
            if (_dict.ContainsKey(mainMode) == false) { return; }
            (UserControl upper, UserControl lower) = _dict[mainMode];
            (object upperViewModel, object lowerViewModel) = _viewModelManager.GetViewModel(mainMode);
            if (upper != null) {
                // A null view model leaves the control's previous DataContext in place instead of
                // clearing it.
                if (upperViewModel != null)
                {
                    upper.DataContext = upperViewModel;
                }
                
            }

            if (lower != null) {  
                if (lowerViewModel != null)
                { 
                   lower.DataContext = lowerViewModel;
                }

            }

            // Both controls are passed even if one of them is null, upper first and then lower.
            _mainViewModelManager.SetUpperControl(upper);
            _mainViewModelManager.SetDownControl(lower);
        }


    }
}
