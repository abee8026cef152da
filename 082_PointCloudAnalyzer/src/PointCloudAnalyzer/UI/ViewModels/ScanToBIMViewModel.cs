/*
 * Switches the mode panel shown inside the ScanToBIM window and matches the window's extra
 * controls to the panel's type. GetModePanel reads back whatever UserControl sits in the panel
 * border. SetModePanel replaces that border's child and then toggles three groups. The grid-margin
 * border is shown for the terrain panel, the height controls for the level panel, and the
 * undo/redo control for the default panel.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

using PointCloudAnalyzer.UI.Panels;
using PointCloudAnalyzer.UI.Windows;

namespace PointCloudAnalyzer.UI.ViewModels
{
    public class ScanToBIMViewModel : INotifyPropertyChanged
    {
        #region var
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// SetModePanel dereferences this window without null checks, so it must be set.
        /// </summary>
        ScanToBIMWindow scanToBIMWindow;
        #endregion
        public ScanToBIMViewModel(ScanToBIMWindow window)
        {
            scanToBIMWindow = window;
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public UserControl GetModePanel()
        {
            // Returns null when the window or border is missing, or when the child is not a
            // UserControl.
            return scanToBIMWindow?.ModePanelBorder?.Child as UserControl;
        }

        public void SetModePanel(UserControl modePanel)
        {
            if (modePanel == null)
            {
                // With a null panel, the checks below match no mode, so all three extra groups are
                // hidden.
                scanToBIMWindow.ModePanelBorder.Child = null;
            }
            else
            {
                // A panel is swapped in only when its type name differs from the current child's.
                // Passing a new instance of the same type keeps the existing panel and its state.
                if (scanToBIMWindow.ModePanelBorder.Child == null || !scanToBIMWindow.ModePanelBorder.Child.GetType().Name.Equals(modePanel.GetType().Name))
                {
                    scanToBIMWindow.ModePanelBorder.Child = modePanel;
                }
            }

            //控制网格显示
            if (modePanel is CreateTerrainPanel)
            {
                scanToBIMWindow.NumOfGridMarginBorder.Visibility = System.Windows.Visibility.Visible;
                scanToBIMWindow.NumOfGridMarginBorder.IsEnabled = true;
            }
            else
            {
                scanToBIMWindow.NumOfGridMarginBorder.IsEnabled = false;
                scanToBIMWindow.NumOfGridMarginBorder.Visibility = System.Windows.Visibility.Collapsed;
            }

            //控制标高选项可用性
            if (modePanel is CreateLevelPanel)
            {
                scanToBIMWindow.HeightPanel.Visibility = System.Windows.Visibility.Visible;

                // In this branch HeightTimesBorder is made visible and enabled, while the else
                // branch disables it.
                scanToBIMWindow.HeightTimesBorder.Visibility = System.Windows.Visibility.Visible;
                scanToBIMWindow.HeightTimesBorder.IsEnabled = true;
            }
            else
            {
                scanToBIMWindow.HeightPanel.Visibility = System.Windows.Visibility.Collapsed;

                scanToBIMWindow.HeightTimesBorder.IsEnabled = false;
                scanToBIMWindow.HeightTimesBorder.Visibility = System.Windows.Visibility.Collapsed;

            }

            //撤销
            if (modePanel is DefaultModePanel)
            {
                scanToBIMWindow.undoRedoControl.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                // Hidden, unlike the Collapsed used for the other groups, keeps the control's
                // layout space reserved.
                scanToBIMWindow.undoRedoControl.Visibility = System.Windows.Visibility.Hidden;
            }
        }
    }
}
