using System.Drawing;
using System.Windows.Controls;
using Converters;
using UltimateTopographyEditTool.Common.EnumsNS;
using SurfaceKind = UltimateTopographyEditTool.Common.EnumsNS.TopoElemType; // SurfaceKind is 161's TopoElemType under another name
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
///     Передает состояние главной панели инструмента в модель представления
/// </summary>
internal sealed class PanelAdapter : IToolViewController
{
      private MainViewModel _viewModel;

      public void SetView(MainViewModel viewModel)
      {
            _viewModel = viewModel;
      }

      public void SetView(UserControl control)
      {
            _viewModel.UpperControl = control;
      }

      public void ShowView(UserControl control)
      {
            _viewModel.DownControl = control;
      }

      public void SetView(bool isFinishEnabled)
      {
            _viewModel.IsFinishEnabled = isFinishEnabled;
      }

      public bool IsCursorOverPanel()
      {
            // Cursor.Position is in screen coordinates, so GetBounds must return screen
            // coordinates for this test to hold; with no view model the empty rectangle never
            // contains it.
            return GetPanelRectangle().Contains(System.Windows.Forms.Cursor.Position);
      }

      public void ResetMainMode()
      {
            _viewModel.MainMode = MainMode.Start;
      }

      public void Refresh()
      {
            _viewModel?.RaiseRefresh();
      }

      public void SetEditSketchEnabled(bool isEnabled)
      {
            if (_viewModel == null)
                  return;

            _viewModel.IsEditSketchEnabled = isEnabled;
      }

      public void ShowView(bool isViewEnabled)
      {
            _viewModel.IsViewEnabled = isViewEnabled;
      }

      public void SetBusy(bool areEnabled)
      {
            if (_viewModel == null)
                  return;

            _viewModel.AreMainPropertiesEnabled = areEnabled;
      }

      public void SetView(SurfaceKind surfaceKind)
      {
            if (_viewModel == null)
                  return;

            _viewModel.SetTopoElementType(surfaceKind);
      }

      public SurfaceKind GetMainTopoElementType()
      {
            // With no view model attached, Toposolid is reported as the default type.
            return _viewModel?.MainTopoElementType ?? SurfaceKind.Toposolid;
      }

      public void ShowView(SurfaceKind surfaceKind)
      {
            _viewModel?.ChangeTopoElementType(surfaceKind);
      }

      public void SetEnabled(bool isEnabled)
      {
            if (_viewModel == null)
                  return;

            _viewModel.IsResetSketchEnabled = isEnabled;
      }

      public void SetVisible(bool isEnabled)
      {
            _viewModel.IsMainPanelEnabled = isEnabled;
      }

      public bool GetFinishEnabled()
      {
            return _viewModel?.IsFinishEnabled ?? false;
      }

      public void SetReadOnly(bool isEnabled)
      {
            _viewModel.IsSwitchTypeToggleEnabled = isEnabled;
      }

      public void SetView(MainMode mainMode)
      {
            _viewModel.MainMode = mainMode;
      }

      private Rectangle GetPanelRectangle()
      {
            return _viewModel?.GetBounds() ?? default(Rectangle);
      }
}
