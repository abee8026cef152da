/*
 * Forwards window-state changes to one MainViewModel held after Set, so callers toggle panels,
 * buttons, controls and modes through an interface. Set must come first, because the members
 * without a null check dereference the field directly. Members guarded by a null check or
 * null-conditional do nothing or return defaults until then.
 */
using System.Drawing;
using System.Windows.Controls;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.MainViewModelManagerNS;
using static UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.ViewModel.MainViewModel;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.MainViewModelManagerNS
{
	internal class MainViewModelManager : IMainViewModelManager
	{
		/// <summary>
		/// Null until Set is called; a later Set replaces it.
		/// </summary>
		RevitWindowsNS.MVVM.ViewModel.MainViewModel _mainViewModel;

		public void Set(RevitWindowsNS.MVVM.ViewModel.MainViewModel mainViewModel) => _mainViewModel = mainViewModel;
		public void SetUpperControl(UserControl control) => _mainViewModel.UpperControl = control;
		public void SetDownControl(UserControl control) => _mainViewModel.DownControl = control;
		public void SetIsFinishEnabled(bool value) => _mainViewModel.IsFinishEnabled = value;
		/// <summary>
		/// Checks whether the cursor's screen position falls inside the view's rectangle; with no
		/// view model the rectangle is empty, so this returns false.
		/// </summary>
		public bool IsAboveView() => GetViewRectangle().Contains(System.Windows.Forms.Cursor.Position);

		public void UnsetAllButtons() => _mainViewModel.MainMode = MainMode.None;

		public void CloseView() => _mainViewModel?.RaiseCloseEvent();

		public void SetIsSketchEditEnabled(bool value)
		{
			// Skipped silently when no view model is attached, like the other guarded setters.
			if (_mainViewModel is null) return;

			_mainViewModel.IsEditSketchEnabled = value;
		}

		public void SetViewEnabled(bool isEnabled) => _mainViewModel.IsViewEnabled = isEnabled;

		public void SetAreMainPropertiesEnabled(bool value)
		{
			if (_mainViewModel is null) return;

			_mainViewModel.AreMainPropertiesEnabled = value;
		}

		public void SetInitialTypeElementCreation(TopoElemType topoElemType)
		{
			if (_mainViewModel is null) return;

			_mainViewModel.SetInitialMainTopoElementType(topoElemType);
		}

		public TopoElemType GetCurrentTopoElementType()
		{
			// Returns Topo when no view model is attached.
			return _mainViewModel?.MainTopoElementType ?? TopoElemType.Topo;
		}

		public void SetCurrentTopoElementType(TopoElemType type) => _mainViewModel?.SetTopoElementType(type);

		public void SetIsResetSketchEnabled(bool value)
		{
			if (_mainViewModel is null) return;

			_mainViewModel.IsResetSketchEnabled = value;
		}

		public void SetIsMainPanelEnabled(bool value) => _mainViewModel.IsMainPanelEnabled = value;
		public bool GetIsFinishEnabled() => _mainViewModel?.IsFinishEnabled ?? false;
		public void SetIsTypeSwitchToggleEnabled(bool value) => _mainViewModel.IsSwitchTypeToggleEnabled = value;
		public void ChangeMainMode(MainMode mainMode) => _mainViewModel.MainMode = mainMode;

		/// <summary>
		/// An empty Rectangle has zero width and height, so Contains rejects every point.
		/// </summary>
		Rectangle GetViewRectangle() => _mainViewModel?.GetViewSize() ?? new Rectangle();
	}
}
