using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Autodesk.Revit.UI;

namespace SnapSketchPlan.Common
{
    /// <summary>
    /// Shows the elevation panel as an extra row of the host window's main grid, directly below the
    /// row GetTargetRow names. A value typed in the panel runs the snap again at that elevation.
    /// </summary>
    internal abstract class OptionsDialogHost : IOptionsDialogHost
    {
        private ElevationViewModel _viewModel;
        private ContentPresenter _presenter;
        private ExternalEvent _snapEvent;

        protected Grid HostGrid { get; private set; }

        protected abstract int GetTargetRow();

        /// <summary>
        /// The host of the running version is chosen at startup (VersionAdapter); it needs nothing
        /// more then.
        /// </summary>
        public void OnStartup(UIControlledApplication uiControlledApplication)
        {
        }

        /// <summary>
        /// A new panel state for the document, showing the new plane height.
        /// </summary>
        public void OnUpdate(UIApplication uiApplication, double dValue)
        {
            HostGrid ??= FindHostGrid(uiApplication.MainWindowHandle);
            _snapEvent ??= ExternalEvent.Create(new SnapSketchPlanEventHandler());

            _viewModel?.RemoveValueChangedHandler(OnValueChanged);
            _viewModel = new ElevationViewModel(uiApplication);
            _viewModel.AddValueChangedHandler(OnValueChanged);
            _viewModel.SetBaseElevation(dValue);
        }

        /// <summary>
        /// Does nothing while the host window's main grid is not found.
        /// </summary>
        public void Activate()
        {
            if (HostGrid is null || _viewModel is null)
                return;

            _presenter ??= CreatePresenter();
            _presenter.Content = new ElevationPanel { DataContext = _viewModel };
            _presenter.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Does nothing while the panel was never shown.
        /// </summary>
        public void Deactivate()
        {
            if (_presenter is null)
                return;

            Hide(_presenter);
        }

        /// <summary>
        /// After a cancelled pick the panel closes, as after a restore.
        /// </summary>
        public void AdditionalFinish()
        {
            Deactivate();
        }

        private static void Hide(ContentPresenter presenter)
        {
            presenter.Content = null;
            presenter.Visibility = Visibility.Collapsed;
        }

        private void OnValueChanged()
        {
            _snapEvent.Raise();
        }

        /// <summary>
        /// Inserts an auto-height row after the target row; the children below it move down one
        /// row. The row stays for the next activations.
        /// </summary>
        private ContentPresenter CreatePresenter()
        {
            var row = GetTargetRow() + 1;
            HostGrid.RowDefinitions.Insert(row, new RowDefinition { Height = GridLength.Auto });

            foreach (UIElement child in HostGrid.Children)
            {
                var childRow = Grid.GetRow(child);
                if (childRow >= row)
                    Grid.SetRow(child, childRow + 1);
            }

            var presenter = new ContentPresenter();
            Grid.SetRow(presenter, row);
            HostGrid.Children.Add(presenter);
            return presenter;
        }

        private static Grid FindHostGrid(IntPtr mainWindowHandle)
        {
            var root = HwndSource.FromHwnd(mainWindowHandle)?.RootVisual as FrameworkElement;
            return root is null ? null : VisualUtils.FindVisualChild<Grid>(root, "MainPanel");
        }
    }
}
