/*
 * Code-behind for the main WPF window shown inside Revit. The constructor sets the window icon
 * from the multilanguage manager, then loads the XAML. On close it clears the active-window flag
 * and ends the curve drawer's work. If sketch edit mode is active, it picks a post action and
 * simulates Esc; otherwise it sends a stop. Other handlers copy the window size into the view
 * model, move keyboard focus back to Revit's ribbon window when the mouse leaves, and open a
 * button's context menu on click.
 */
using System;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.Entities.CurveDrawerEditSketchNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.ViewModel;
using Application = System.Windows.Application;
using Keys = System.Windows.Input.Key;
using Window = System.Windows.Window;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.View
{
    /// <summary>
    /// Логика взаимодействия для MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, ICloseable
    {
        public MainWindow()
        {
            this.Icon = IoC.IoCContainer.ResolveMain<IMultiLangManager>().GetIconImageSource();
            InitializeComponent();
        }

        private void MainWindow_OnClosed(object sender, EventArgs e)
        {
            // The flag is cleared before Esc or stop is sent, so the shared state already shows
            // the window as closed while that runs.
            IoC.IoCContainer.CurrentState.IsMainWindowActive = false;

            if (IoC.IoCContainer.ResolveMain<ICurveDrawerEditSketch>().IsInEditSketchMode())
            {
                SetEscSender();
                IoC.IoCContainer.PressKey.Esc();
            }
            else
            {
                IoC.IoCContainer.ResolveMain<ICurveDrawerEditSketch>().SendStop();
            }
        }

        private void SetEscSender()
        {
            // Only EditSketch maps to CurveDrawer; every other sender, including an unset default,
            // maps to ScriptWithTransaction.
            IoC.IoCContainer.CurrentState.PostAction = IoC.IoCContainer.CurrentState.EscSender switch
            {
                EscSender.EditSketch => PostAction.CurveDrawer,
                _ => PostAction.ScriptWithTransaction,
            };
        }

        private void MainWindow_OnSizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // RevitWindow assigns DataContext only after Show, so size changes raised before that
            // find no view model and are ignored.
            var mvm = DataContext as MainViewModel;
            if(mvm is null) return;

            mvm.Height = ActualHeight;
            mvm.Width = ActualWidth;
        }

        private void MainWindow_OnMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var ctl = sender as Window;
            if (ctl is null) return;
            // Focus is handled only when the keyboard focus is inside this window: it moves to the
            // next element, then the window that holds Revit's ribbon is focused so keystrokes go
            // there.
            if (!ctl.IsKeyboardFocusWithin) return;

            ctl?.MoveFocus(
                new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));

            var win = VisualUtils.FindVisualParent<Window>(Autodesk.Windows.ComponentManager.Ribbon, string.Empty);

            win?.Focus();
        }

        private void AddPresetButton_Click(object sender, System.Windows.RoutedEventArgs rEvent)
        {
            var fe = sender as System.Windows.FrameworkElement;

            if (fe is not null)
            {
                fe.ContextMenu.IsOpen = true;
            }
        }

    }
}
