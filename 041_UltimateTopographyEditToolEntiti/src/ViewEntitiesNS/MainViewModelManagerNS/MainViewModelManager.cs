/*
 * Relays UI state changes from callers to one MainViewModel, which is stored by Set and read by
 * every other member. Guarded members skip the call or return a default (false, TopoElemType.None,
 * an empty rectangle) when no view model is set. Unguarded members dereference it directly, so Set
 * must run before them.
 */
using System.Drawing;
using System.Windows.Controls;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.ViewModel;
using WinFormPoint = System.Drawing.Point;
using WinFormCursor = System.Windows.Forms.Cursor;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.MainViewModelManagerNS
{
    internal class MainViewModelManager : IMainViewModelManager
    {
        /// <summary>
        /// Stays null until Set is called. It is replaced, not merged, on each later Set.
        /// </summary>
        private MainViewModel _mainViewModel;
        
        public void Set(MainViewModel mainViewModel)
        {
            _mainViewModel = mainViewModel;
        }

        public void SetUpperControl(UserControl control) => _mainViewModel.UpperControl = control;

        public void SetDownControl(UserControl control) => _mainViewModel.DownControl = control;

        public void SetIsFinishEnabled(bool value) => _mainViewModel.IsFinishEnabled = value;

        /// <summary>
        /// Cursor.Position is in screen coordinates and is compared directly with the rectangle
        /// from GetViewSize. With no view model the rectangle is empty (0,0,0,0), and Contains is
        /// false for every point.
        /// </summary>
        public bool IsAboveView()
            => GetViewRectangle().Contains(WinFormCursor.Position);

        /// <summary>
        /// Clearing the buttons is done by switching the shared mode to None, not by touching each
        /// button.
        /// </summary>
        public void UnsetAllButtons()
        {
            _mainViewModel.MainMode = MainMode.None;
        }

        /// <summary>
        /// The null-conditional call makes this a no-op before Set.
        /// </summary>
        public void CloseView() => _mainViewModel?.RaiseCloseEvent();

        public void SetIsSketchEditEnabled(bool value)
        {
            if (_mainViewModel == null) return;

            _mainViewModel.IsEditSketchEnabled = value;
        }

        public void SetViewEnabled(bool isEnabled)
        {
            _mainViewModel.IsViewEnabled = isEnabled;
        }

        public void SetAreMainPropertiesEnabled(bool value)
        {
            if (_mainViewModel == null) return;

            _mainViewModel.AreMainPropertiesEnabled = value;
        }

        public void SetInitialTypeElementCreation(TopoElemType topoElemType)
        {
            if (_mainViewModel == null) return;

            _mainViewModel.SetInitialMainTopoElementType(topoElemType);
        }

        public TopoElemType GetCurrentTopoElementType()
        {
            // Reports None rather than throwing while no view model is attached.
            if (_mainViewModel == null) return TopoElemType.None;

            return _mainViewModel.MainTopoElementType;
        }

        public void SetCurrentTopoElementType(TopoElemType type)
        {
            if (_mainViewModel == null) return;

            _mainViewModel.SetTopoElementType(type);
        }

        public void SetIsResetSketchEnabled(bool value)
        {
            if (_mainViewModel == null) return;

            _mainViewModel.IsResetSketchEnabled = value;
        }

        public void SetIsMainPanelEnabled(bool value) => _mainViewModel.IsMainPanelEnabled = value;

        public bool GetIsFinishEnabled()
        {
            if (_mainViewModel == null) 
                return false;

            return _mainViewModel.IsFinishEnabled;
        }

        public void SetIsTypeSwitchToggleEnabled(bool value) => _mainViewModel.IsSwitchTypeToggleEnabled = value;

        public void ChangeMainMode(MainMode mainMode) => _mainViewModel.MainMode = mainMode;

        /// <summary>
        /// Gives a zero-sized rectangle when unset, so IsAboveView answers false instead of
        /// failing.
        /// </summary>
        private Rectangle GetViewRectangle()
        {
            if (_mainViewModel == null) return new Rectangle();
            
            return _mainViewModel.GetViewSize();
        }
    }
}
