/*
 * Code-behind for the tool's main WPF window. It sets the window icon from the multilanguage
 * manager. On close it clears the shared active-window flag and then either stops a running
 * edit-sketch session or records a post action and sends an Esc key press. It mirrors the window's
 * size into the main view model. When the mouse leaves, it hands keyboard focus back to the Revit
 * main window.
 */
using System;
using System.Windows.Controls;
using Autodesk.Windows;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.Entities.CurveDrawerEditSketchNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.ViewModel;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.View
{
    using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

    /// <summary>
    /// Логика взаимодействия для MainWindow.xaml
    /// </summary>
    public partial class MainWindow : ICloseable
    {
        public MainWindow()
        {
            Icon = IoCContainer.ResolveMain<IMultiLangManager>().GetIconImageSource();

            InitializeComponent();
        }

        private void MainWindow_OnClosed(object sender, EventArgs e)
        {
            IoCContainer.CurrentState.IsMainWindowActive = false;
            // A running edit-sketch session is ended through SendStop. Only when none is running
            // are the post action recorded and Esc pressed, so both never happen on one close.
            if (IoCContainer.ResolveMain<ICurveDrawerEditSketch>().IsInEditSketchMode())
            {
                IoCContainer.ResolveMain<ICurveDrawerEditSketch>().SendStop();
            }
            else
            {
                SetEscSender();
                IoCContainer.PressKey.Esc();
            }
        }

        private void SetEscSender()
        {
            // Space as the Esc sender gives a Space post action. Any other sender value gives Esc.
            IoCContainer.CurrentState.PostAction = IoCContainer.CurrentState.EscSender
                .Equals(Common.EnumsNS.EscSender.Space) ? Common.EnumsNS.PostAction.Space : Common.EnumsNS.PostAction.Esc;
        }

        private void MainWindow_OnSizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // Only a MainViewModel data context receives the size. A null or different context
            // leaves this handler doing nothing.
            if (!(this.DataContext is MainViewModel mainViewModel))
                return;
            mainViewModel.Height = ActualHeight;
            mainViewModel.Width = ActualWidth;
            
        }

        private void MainWindow_OnMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Focus is handed back only when this window holds keyboard focus. Otherwise moving
            // focus would disturb whatever element has it elsewhere.
            if (!(sender is System.Windows.Window window))
                return;
            if (!window.IsKeyboardFocusWithin)
                return;
            if (window != null)
            {
                // Moving focus to the next element first takes it off the window's current
                // element, before Revit gets focus.
                window.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
            }
            // The Revit main window is found by walking up the visual tree from the ribbon. If no
            // window is found, focus stays where the previous step moved it.
            var revit = VisualUtils.FindVisualParent<System.Windows.Window>(ComponentManager.Ribbon, string.Empty);
            if (revit == null)
                return;
            revit.Focus();
        }

        private void AddPresetButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var frameworkElement = sender as System.Windows.FrameworkElement;
            if (frameworkElement != null)
            {
                // Opening the menu in code makes a plain left click show it, not only a right
                // click.
                frameworkElement.ContextMenu.IsOpen = true;
            }
        }
    }
}
