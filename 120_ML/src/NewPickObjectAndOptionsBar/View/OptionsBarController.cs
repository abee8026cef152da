/*
 * Hosts custom option controls in an extra auto-sized row of the Revit main window grid. The
 * static constructor runs before any other member and looks up that grid, and for versions before
 * 2027 also the built-in DialogBarControl. If either is missing it throws, which makes the whole
 * type unusable. ShowOptionsBar builds the presenter and its row on first use and only swaps
 * content afterwards. While a bar is shown on older versions, the built-in dialog bar is squeezed
 * to height 0; HideOptionsBar restores it to 26.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ML.LGData.ExtendMethod.Abstracts;
using ML.NewPickObjectAndOptionsBar.Common;
using ML.NewPickObjectAndOptionsBar.Handlers;
using UIFramework;

namespace ML.NewPickObjectAndOptionsBar.View
{
    public static class OptionsBarController
    {
        private static readonly Grid MainGrid;

        private static readonly FrameworkElement _dialogBarControl;

        private static ContentPresenter? _optionsBarPresenter;

        static OptionsBarController()
        {
            // This grid is the one into which the presenter row is inserted, and every later call
            // depends on it being found here.
            MainGrid = VisualUtils.FindVisualParent<Grid>(Autodesk.Windows.ComponentManager.Ribbon, "MainPanel");
            if (MainGrid == null)
                throw new InvalidOperationException("Не удалось найти Grid.");
            // From 2027 on the dialog bar is never looked up and stays null, so every later use of
            // it is guarded by this same version check.
            if (ApplicationSettings.RevitVersion < 2027)
            {
                _dialogBarControl = VisualUtils.FindVisualChild<DialogBarControl>(MainGrid);
                if (_dialogBarControl == null)
                    throw new InvalidOperationException("Не удалось найти DialogBarControl.");
            }
        }

        public static void ShowOptionsBar(FrameworkElement content)
        {
            // A presenter that already exists may have been collapsed by HideOptionsBar, so it is
            // made visible again here.
            if (_optionsBarPresenter != null)
            {
                _optionsBarPresenter.Content = content;
                _optionsBarPresenter.Visibility = Visibility.Visible;
                if (ApplicationSettings.RevitVersion < 2027)
                    _dialogBarControl!.Height = 0;
            }
            else
            {
                // A freshly created ContentPresenter is visible by default, so no Visibility
                // change is needed in this branch.
                _optionsBarPresenter = CreateOptionsBarPresenter();
                _optionsBarPresenter.Content = content;// Устанавливаем переданный контент
                if (ApplicationSettings.RevitVersion < 2027)
                    _dialogBarControl!.Height = 0;
            }
        }

        /// <summary>
        /// Does nothing when no presenter is showing, so repeated calls are harmless.
        /// </summary>
        public static void HideOptionsBar()
        {
            if (_optionsBarPresenter == null || _optionsBarPresenter.Visibility == Visibility.Collapsed) return;
            _optionsBarPresenter.Content = null;
            _optionsBarPresenter.Visibility = Visibility.Collapsed;
            if (ApplicationSettings.RevitVersion < 2027)
                _dialogBarControl!.Height = 26;
            // The presenter and its grid row stay; the next show reuses them.
        }
        
        /// <summary>
        /// Inserts a new row directly below the dialog bar's row, or below row 1 from 2027 on. For
        /// example, with the dialog bar in row 1 the new row goes in at index 2, children in rows 2
        /// and up move down by one, and the presenter is then placed in row 2.
        /// </summary>
        private static ContentPresenter CreateOptionsBarPresenter()
        {
            var dialogBarRowIndex = 1;
            if(ApplicationSettings.RevitVersion < 2027)
                dialogBarRowIndex = Grid.GetRow(_dialogBarControl!);
            var newRowIndex = dialogBarRowIndex + 1;
            
            // The Auto height lets the row shrink to nothing while the presenter is collapsed.
            MainGrid.RowDefinitions.Insert(dialogBarRowIndex + 1, new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            foreach (UIElement child in MainGrid.Children)
            {
                var childRow = Grid.GetRow(child);
                // Strictly greater, so the dialog bar and anything else in its own row stay put.
                // The presenter is added only after this loop, so it is never shifted.
                if (childRow > dialogBarRowIndex)
                {
                    Grid.SetRow(child, childRow + 1);
                }
            }
            var optionsBarPresenter = new ContentPresenter();
            Grid.SetRow(optionsBarPresenter, newRowIndex);
            MainGrid.Children.Add(optionsBarPresenter);
            return optionsBarPresenter;
        }
    }
}
