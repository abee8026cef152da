/*
 * Backs the line-tracing panel, which keeps a TraceLineMode's line style, level, chain option and
 * curve type in step with its controls. The constructor fills the line style and level combo
 * boxes, resets the curve type to None, copies the chain checkbox and then marks the panel
 * initialized. After that, level, chain and tool changes also call
 * WindowHelper.PressEscape(false), and tool switches first record the previous level Id and curve
 * type on the mode. The chosen level goes into the static TraceLineMode.DefaultLevel, which the
 * next panel uses as its initial selection.
 */
using Autodesk.Revit.DB;
using PointCloudAnalyzer.Modes.TraceLine;
using PointCloudAnalyzer.PointCloudToTopography.Entities.Settings.Enums;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PointCloudAnalyzer.UI.Panels
{
    public partial class TraceLinePanel : UserControl
    {
        private readonly TraceLineMode _tracerLineMode;
        private bool _controlHasBeenInitialized = false;

        public TraceLinePanel(TraceLineMode traceLineMode)
        {
            _tracerLineMode = traceLineMode;
            InitializeComponent();

            LinePatternsFilling();
            LevelFilling();

            _tracerLineMode._curveType = CurveType.None;
            _tracerLineMode._chain = chainCheckBox.IsChecked.Value;
            // Set last, so selection events raised while the combo boxes are filled update the
            // mode without pressing escape.
            _controlHasBeenInitialized = true;
        }

        #region Filling
        /// <summary>
        /// Fills the comboboxes by the list
        /// </summary>
        private void LinePatternsFilling()
        {
            // Items are the mode's line styles tagged with their Ids, and the first is selected;
            // if anything throws, the combo box is disabled.
            try
            {
                _tracerLineMode._lineStyles.ForEach(SetLineStyle);
                lineStyleComboBox.SelectedIndex = 0;
            }
            catch
            {
                lineStyleComboBox.IsEnabled = false;
            }
        }

        private void LevelFilling()
        {
            // Index 0 is a "-" entry with a null Tag meaning no level, so each level's combo index
            // is its list index plus one.
            levelComboBox.Items.Add(new TextBlock { Text = "-", Tag = null });

            // All levels in the mode's document, ordered by elevation and then by name.
            var levels = new FilteredElementCollector(_tracerLineMode._doc)
                                                .OfClass(typeof(Level))
                                                .Cast<Level>()
                                                .OrderBy(l => l.Elevation)
                                                .ThenBy(t => t.Name)
                                                .ToList();

            levels.ForEach(SetLevel);

            // The remembered default is restored only if it is still a valid element and among
            // this document's levels; e.g. a default at list index 2 selects combo index 3.
            // Otherwise "-" is chosen.
            if (TraceLineMode.DefaultLevel?.IsValidObject == true
                && levels.Any(l => l.Id.Equals(TraceLineMode.DefaultLevel.Id)))
            {
                try
                {
                    var selectedLevel = levels.FirstOrDefault(x => x.Id.Equals(TraceLineMode.DefaultLevel.Id));
                    levelComboBox.SelectedIndex = levels.IndexOf(selectedLevel) + 1;
                }
                catch
                {
                    levelComboBox.SelectedIndex = 0;
                }
            }
            else
            {
                levelComboBox.SelectedIndex = 0;
            }
        }
        #endregion

        private void ChbConnectLines_Click(object sender, RoutedEventArgs e)
        {
            _tracerLineMode._chain = chainCheckBox.IsChecked.Value;

            if (_controlHasBeenInitialized)
                WindowHelper.PressEscape(false);
        }

        private void SetLevelAction(object sender, SelectionChangedEventArgs e)
        {
            TextBlock textblock = (TextBlock)levelComboBox.SelectedItem;
            // The level selected before this change is recorded first, or InvalidElementId when
            // there is none or it is no longer valid.
            _tracerLineMode._previousSelectedLevelId = _tracerLineMode._selectedLevel?.IsValidObject == true ? _tracerLineMode._selectedLevel.Id : ElementId.InvalidElementId;

            // The "-" entry clears both the mode's level and the shared default; otherwise the
            // Tag's element is fetched, and a non-Level element also yields null.
            if (textblock.Tag == null)
            {
                _tracerLineMode._selectedLevel = TraceLineMode.DefaultLevel = null;
            }
            else
            {
                ElementId tag = (ElementId)textblock.Tag;

                if (tag != null)
                {
                    _tracerLineMode._selectedLevel =
                        TraceLineMode.DefaultLevel =
                        _tracerLineMode._doc.GetElement(tag) as Level;
                }
                else
                {
                    _tracerLineMode._selectedLevel = TraceLineMode.DefaultLevel = null;
                }
            }

            if (_controlHasBeenInitialized)
                WindowHelper.PressEscape(false);
        }

        private void LineToolsAction(object sender, RoutedEventArgs e)
        {
            // Clicking the tool already active does nothing. A switch records the previous level
            // Id and curve type, highlights the new tool and, once initialized, flags the tool
            // change before pressing escape.
            if (!_tracerLineMode._curveType.Equals(CurveType.Line))
            {
                _tracerLineMode._previousSelectedLevelId = _tracerLineMode?._selectedLevel?.IsValidObject == true ? _tracerLineMode._selectedLevel.Id : ElementId.InvalidElementId;
                _tracerLineMode._previousCurveType = _tracerLineMode._curveType;
                _tracerLineMode._curveType = CurveType.Line;
                ChangeActiveTool(_tracerLineMode._curveType);

                if (_controlHasBeenInitialized)
                {
                    _tracerLineMode._isToolChanged = true;
                    WindowHelper.PressEscape(false);
                }
            }
        }

        private void ArcToolsAction(object sender, RoutedEventArgs e)
        {
            // Mirrors LineToolsAction for arcs.
            if (!_tracerLineMode._curveType.Equals(CurveType.Arc))
            {
                _tracerLineMode._previousSelectedLevelId = _tracerLineMode?._selectedLevel?.IsValidObject == true ? _tracerLineMode._selectedLevel.Id : ElementId.InvalidElementId;
                _tracerLineMode._previousCurveType = _tracerLineMode._curveType;
                _tracerLineMode._curveType = CurveType.Arc;

                ChangeActiveTool(_tracerLineMode._curveType);

                if (_controlHasBeenInitialized)
                {
                    _tracerLineMode._isToolChanged = true;
                    WindowHelper.PressEscape(false);
                }
            }
        }

        /// <summary>
        /// The active tool's button is gray and the other plain; None clears both, and other curve
        /// types leave the buttons unchanged.
        /// </summary>
        public void ChangeActiveTool(CurveType curveType)
        {
            switch (curveType)
            {
                case CurveType.None:
                    SetWhite(lineButton);
                    SetWhite(arcButton);
                    break;

                case CurveType.Line:
                    SetGray(lineButton);
                    SetWhite(arcButton);
                    break;

                case CurveType.Arc:
                    SetWhite(lineButton);
                    SetGray(arcButton);
                    break;
            }
        }

        private void SetLineStyle(GraphicsStyle lineStyle)
        {
            lineStyleComboBox.Items.Add(new TextBlock
            {
                Text = lineStyle.Name,
                Tag = lineStyle.Id
            });
        }

        private void SetLevel(Level level)
        {
            levelComboBox.Items.Add(new TextBlock
            {
                Text = level.Name,
                Tag = level.Id
            });
        }

        private void SetGray(Button button)
        {
            button.Background = Brushes.LightGray;
            button.BorderThickness = new Thickness(1);
            button.BorderBrush = Brushes.Gray;
        }
        private void SetWhite(Button button)
        {
            button.Background = Brushes.Transparent;
            button.BorderThickness = new Thickness(0);
            button.BorderBrush = Brushes.Transparent;
        }
    }
}
