/*
 * Holds the view-model side of the alignment editor window and decides which mode panel is shown
 * and how the window's controls react to it. The constructor makes this instance the window's
 * DataContext, so the bound properties below feed the window from the start. Changing
 * SelectedTabControlIndex switches the global UI mode on UIControlHandler and clears the current
 * selection. SetModePanel places a panel in the mode or cross-section border and then derives the
 * toolbar, cancel button, preview checkbox and extra drawing panel state from the panel's type.
 * ChangeActiveTool restyles the curve-type buttons of a drawing panel and toggles its radius box.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.UIController;
using AlignmentCreator.MVVM.Views.UserControls.Panels;
using AlignmentCreator.MVVM.Views.UserControls.Windows;
using AlignmentCreator.Others;
using UserControl = System.Windows.Controls.UserControl;
using Border = System.Windows.Controls.Border;
using ProfileType = AlignmentCreator.Common.Data.Enums.ProfileType;
using ToolCurveType = AlignmentCreator.Common.Data.Enums.ToolCurveType;
using AlignmentCreator.MVVM.Views.UserControls.Panels.DrawingModeNS;
using AlignmentCreator.MVVM.Views.UserControls.Panels.EditMode.MultiSelection;
using AlignmentCreator.MVVM.Views.UserControls.Panels.CrossSectionsModeNS;

namespace AlignmentCreator.MVVM.ViewModels
{
    public class AlignmentCreatorViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The window passed to the constructor; SetModePanel, ChangeActiveTool and
        /// SwitchCrossSectionEnable all act on it.
        /// </summary>
        private AlignmentEditorWindow _window;
        private bool _isEnabledTabControlAlignmentTab = true;
        private int _selectedTabControlIndex = 0;
        private bool _isDrawingModeAdditionalPanelVisible = false;
        /// <summary>
        /// The last panel given to SetModePanel, whichever border it went into; later type checks
        /// in SetModePanel read this field.
        /// </summary>
        internal UserControl CurrentModePanel;
        /// <summary>
        /// A plain field with no change notification; it stays true until SetModePanel receives a
        /// panel that is not an EditModeFilterPanel.
        /// </summary>
        public bool IsFilterEditModeActive = true;

        public AlignmentCreatorViewModel(AlignmentEditorWindow window)
        {
            _window = window;
            // Bindings on the window resolve to this instance immediately after construction.
            _window.DataContext = this;
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool IsEnabledTabControlAlignmentTab
        {
            get => _isEnabledTabControlAlignmentTab;
            set
            {
                _isEnabledTabControlAlignmentTab = value;
                OnPropertyChanged();
            }
        }

        public int SelectedTabControlIndex
        {
            get => _selectedTabControlIndex;
            set
            {
                _selectedTabControlIndex = value;
                OnPropertyChanged();

                // Index 0 selects EditMode and index 1 selects CrossSectionsMode; any other index
                // is only stored and announced.
                if (_selectedTabControlIndex.Equals(0))
                {
                    // ActiveMode is set even when no handler instance exists, but Raise and
                    // CancelSelection run only when one does.
                    UIControlHandler.ActiveMode = UIAlignmentModes.EditMode;
                    if (UIControlHandler.Instance != null)
                    {
                        // The mode is stored before Raise is called, so it is already set when the
                        // handler is raised.
                        UIControlHandler.Instance.Raise();
                        WindowTools.CancelSelection(true);
                    }
                }
                else if (_selectedTabControlIndex.Equals(1))
                {
                    UIControlHandler.ActiveMode = UIAlignmentModes.CrossSectionsMode;
                    if (UIControlHandler.Instance != null)
                    {
                        UIControlHandler.Instance.Raise();
                        WindowTools.CancelSelection(true);
                    }
                }
            }
        }

        public bool IsDrawingModeAdditionalPanelVisible
        {
            get => _isDrawingModeAdditionalPanelVisible;
            set
            {
                _isDrawingModeAdditionalPanelVisible = value;
                OnPropertyChanged();
            }
        }

        public void SetModePanel(UserControl modePanel, bool isCrossSectionPanel = false)
        {
            // A null panel leaves every control and CurrentModePanel unchanged.
            if (modePanel == null)
                return; // Выходим, если передан null

            CurrentModePanel = modePanel;
            IsFilterEditModeActive = CurrentModePanel is EditModeFilterPanel;
            try
            {
                // This reads the tab through UIControlHandler.Window rather than _window, and any
                // exception here is swallowed so the remaining updates still run; the tab is
                // enabled only for an EditModePanel.
                UIControlHandler.Window.CrossSectionsTab.IsEnabled = CurrentModePanel is EditModePanel;
            }
            catch
            {
                
            }
            // Cancel stays usable only on the main edit panel and the default cross-section panel.
            _window.CancelButton.IsEnabled = CurrentModePanel is EditModePanel || CurrentModePanel is CrossSectionsDefaultPanel;

            if (!isCrossSectionPanel)
            {
                // Panels are compared by type name, not by instance, so a second EditModePanel
                // keeps the first one in the border while CurrentModePanel still points to the new
                // instance.
                if (_window.ModeTabBorder.Child == null || !_window.ModeTabBorder.Child.GetType().Name.Equals(modePanel.GetType().Name))
                {
                    _window.ModeTabBorder.Child = modePanel;
                }
            }
            else
            {
                if (_window.CrossSectionsBorder.Child == null || !_window.CrossSectionsBorder.Child.GetType().Name.Equals(modePanel.GetType().Name))
                {
                    _window.CrossSectionsBorder.Child = modePanel;
                }
            }

            // Selection, edit and cross-section panels get a fully visible, enabled and
            // transparent toolbar.
            if (CurrentModePanel is DefaultModePanel
                || CurrentModePanel is SelectionModePanel
                || CurrentModePanel is EditModePanel
                || CurrentModePanel is EditModeControlPointPanel
                || CurrentModePanel is EditModeVertexPanel
                || CurrentModePanel is EditModeSegmentPanel
                || CurrentModePanel is EditModeFilterPanel
                || CurrentModePanel is EditModeMultiControlPointPanel
                || CurrentModePanel is EditModeMultiVertexPanel
                || CurrentModePanel is EditModeMultiSegmentPanel
                || CurrentModePanel is CrossSectionsDefaultPanel
                || CurrentModePanel is SelectedCrossSectionPanel)
            {
                _window.ToolbarPanel.Background = System.Windows.Media.Brushes.Transparent;
                _window.ToolbarPanel.Visibility = System.Windows.Visibility.Visible; // Видимая панель с елементами
                _window.ToolbarPanel.IsEnabled = true;  // Доступна для взаимодействия
                _window.ToolbarPanel.Opacity = 1;
            }
            else if (CurrentModePanel is CrossSectionsPanel)
            {
                // A CrossSectionsPanel leaves the toolbar visible but half transparent and
                // disabled; its background keeps its previous value.
                _window.ToolbarPanel.Opacity = 0.5;
                _window.ToolbarPanel.Visibility = System.Windows.Visibility.Visible;
                _window.ToolbarPanel.IsEnabled = false;  // Недоступна для взаимодействия
            }
            else
            {
                // Any other panel collapses the toolbar so it takes no layout space.
                _window.ToolbarPanel.Opacity = 1;
                _window.ToolbarPanel.Visibility = System.Windows.Visibility.Collapsed;
                _window.ToolbarPanel.IsEnabled = false;  // Недоступна для взаимодействия
            }

            if (CurrentModePanel is SelectionModePanel || CurrentModePanel is EditModePanel)
            {
                _window.PreviewCheckBox.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                // Hidden, unlike Collapsed, keeps the checkbox's space in the layout.
                _window.PreviewCheckBox.Visibility = System.Windows.Visibility.Hidden;
            }

            // Проверяем, можно ли привести panel к типу SelectedCrossSectionPanel
            if (CurrentModePanel is SelectedCrossSectionPanel selectedCrossSectionPanel)
            {
                selectedCrossSectionPanel.UpdateTrajectoryLength();
            }
            
            // Shows the extra drawing panel only for the sketch drawing panel, through the bound
            // property.
            IsDrawingModeAdditionalPanelVisible = CurrentModePanel is DrawingModeBySketchPanel;

            // Forces a layout pass so the new child and the toolbar changes are measured at once.
            _window?.UpdateLayout();
        }

        public void ChangeActiveTool(ToolCurveType curveType)
        {
            var currentPanel = (UserControl)_window?.ModeTabBorder?.Child;
            // Does nothing unless the mode border currently holds a DrawingModePanel.
            if (currentPanel is not DrawingModePanel drawingModePanel)
            {
                return;
            }

            // Example: Lines highlights the Lines button and resets TangentArcs; None resets both;
            // an unlisted value leaves the styles as they are but still reaches the radius switch.
            switch (curveType)
            {
                case ToolCurveType.None:
                    SetCurveTypeButtonStyle(drawingModePanel.LinesButton);
                    SetCurveTypeButtonStyle(drawingModePanel.TangentArcsButton);
                    break;
                case ToolCurveType.Lines:
                    SetCurveTypeButtonActiveStyle(drawingModePanel.LinesButton);
                    SetCurveTypeButtonStyle(drawingModePanel.TangentArcsButton);
                    break;
                case ToolCurveType.TangentArcs:
                    SetCurveTypeButtonStyle(drawingModePanel.LinesButton);
                    SetCurveTypeButtonActiveStyle(drawingModePanel.TangentArcsButton);
                    break;
                default:
                    break;
            }

            SwitchAvailableToSetElementsByCurveType(drawingModePanel, curveType);
        }

        /// <summary>
        /// Highlighted style: light gray fill with a one-unit gray border.
        /// </summary>
        private void SetCurveTypeButtonActiveStyle(System.Windows.Controls.Button button)
        {
            button.Background = System.Windows.Media.Brushes.LightGray;
            button.BorderThickness = new System.Windows.Thickness(1);
            button.BorderBrush = System.Windows.Media.Brushes.Gray;
        }

        /// <summary>
        /// Plain style: transparent fill and no border, undoing the highlighted style.
        /// </summary>
        private void SetCurveTypeButtonStyle(System.Windows.Controls.Button button)
        {
            button.Background = System.Windows.Media.Brushes.Transparent;
            button.BorderThickness = new System.Windows.Thickness(0);
            button.BorderBrush = System.Windows.Media.Brushes.Transparent;
        }

        private void SwitchAvailableToSetElementsByCurveType(DrawingModePanel drawingModePanel, ToolCurveType curveType)
        {
            // The radius box is disabled only for TangentArcs; for None or Lines it is enabled.
            drawingModePanel.arcRadiusTextBox.IsEnabled = !Equals(curveType, ToolCurveType.TangentArcs);
        }

        public void SwitchCrossSectionEnable(UIAlignmentModes uiMode)
        {
            // The cross-section tab is enabled only in EditMode and disabled in every other mode.
            _window.CrossSectionsTab.IsEnabled = uiMode.Equals(UIAlignmentModes.EditMode);
        }
    }
}
