/*
 * Backs the level-creation panel, which edits two distances and a level type held on a
 * CreateLevelMode. The constructor fills both text boxes from the mode and lists its level types.
 * Keystrokes are then filtered by two regexes. When a box loses focus, or the pointer leaves the
 * panel, its text is parsed, clamped, reformatted and written back to the mode, while the combo
 * box selection sets the mode's level type.
 */
using Autodesk.Revit.DB;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;
using PointCloudAnalyzer.Modes.CreateLevel;

namespace PointCloudAnalyzer.UI.Panels
{
    public partial class CreateLevelPanel : UserControl
    {
        private readonly CreateLevelMode _createLevelMode;
        private bool _controlHasBeenInitialized = false;

        /// <summary>
        /// InitializeComponent must run first because the helpers below fill the named controls it
        /// creates.
        /// </summary>
        public CreateLevelPanel(CreateLevelMode createLevelMode)
        {
            _createLevelMode = createLevelMode;
            InitializeComponent();
            SetDefaultTextBoxValues();
            SetLevelTypes();
            _controlHasBeenInitialized = true;
        }

        /// <summary>
        /// The offset pattern allows a leading minus sign, while the tolerance pattern's negative
        /// lookahead rejects a minus sign at the start of each typed chunk; digits with at most
        /// one separator pass.
        /// </summary>
        private static readonly Regex _offsetPattern = new Regex(@"^-?\d*[.,]?\d*$");
        private static readonly Regex _tolerancePattern = new Regex(@"^(?!-)\d*[.,]?\d*$");

        /// <summary>
        /// Adds one item per level type in list order, tagged with the type's Id, then selects the
        /// first; that selection raises LevelTypeChanged, which stores the type on the mode. If
        /// anything throws, the combo box is disabled instead.
        /// </summary>
        private void SetLevelTypes()
        {
            try
            {
                _createLevelMode._levelTypes.ForEach(SetLevelType);
                levelTypeComboBox.SelectedIndex = 0;
            }
            catch
            {
                levelTypeComboBox.IsEnabled = false;
            }
        }

        private void SetDefaultTextBoxValues()
        {
            rangeToleranceBox.Text = SessionState.Connector.ChangeTextToExternalUnitFormat(_createLevelMode.RangeTolerance.ToString().Replace(',', '.'), SessionState.ProjectUnits, InternalUnitType.DecimalFeet);
            offsetFromRangeBox.Text = SessionState.Connector.ChangeTextToExternalUnitFormat(_createLevelMode.OffsetFromRange.ToString().Replace(',', '.'), SessionState.ProjectUnits, InternalUnitType.DecimalFeet);
        }

        /// <summary>
        /// The text, with commas turned into dots, is parsed by Connector.TryParse against the
        /// project units. A failed parse gives 0 in either box, and the tolerance box also turns a
        /// negative result into 0 while the offset may stay negative; e.g. tolerance "-2" is stored
        /// as 0. The value is then reformatted into the box and stored on the matching mode
        /// property.
        /// </summary>
        private void OnLostFocusTextBox(object sender, System.Windows.RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;

            double value = 0;
            bool resp = SessionState.Connector.TryParse(textBox.Text.Replace(',', '.'), SessionState.ProjectUnits, InternalUnitType.DecimalFeet, ref value);


            if (textBox.Name.Equals(rangeToleranceBox.Name))
            {
                if (!resp || value < 0)
                    value = 0;
            }
            else if (textBox.Name.Equals(offsetFromRangeBox.Name))
            {
                if (!resp)
                    value = 0;
            }

            var input = SessionState.Connector.ConvertFromInternalUnits(_createLevelMode._doc, value, InternalUnitType.DecimalFeet);
            textBox.Text = SessionState.Connector.ChangeTextToExternalUnitFormat(input.ToString().Replace(',', '.'), SessionState.ProjectUnits, InternalUnitType.DecimalFeet);
            textBox.SelectionStart = textBox.Text.Length;
            textBox.SelectionLength = 0;

            if (textBox.Name.Equals(rangeToleranceBox.Name))
            {
                _createLevelMode.RangeTolerance = value;
            }
            else if (textBox.Name.Equals(offsetFromRangeBox.Name))
            {
                _createLevelMode.OffsetFromRange = value;
            }
        }

        private void TextBox_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            (sender as TextBox).SelectAll();
        }

        /// <summary>
        /// Only the typed chunk is tested, not the resulting text; setting Handled stops a rejected
        /// chunk from reaching the box.
        /// </summary>
        private void OnPreviewTextInputTextBox(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox.Name.Equals(rangeToleranceBox.Name))
            {
                e.Handled = !_tolerancePattern.IsMatch(e.Text);
            }
            else if (textBox.Name.Equals(offsetFromRangeBox.Name))
            {
                e.Handled = !_offsetPattern.IsMatch(e.Text);
            }
        }

        /// <summary>
        /// Commits both boxes when the pointer leaves, so edits reach the mode even if neither box
        /// lost focus.
        /// </summary>
        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            OnLostFocusTextBox(rangeToleranceBox, new System.Windows.RoutedEventArgs());
            OnLostFocusTextBox(offsetFromRangeBox, new System.Windows.RoutedEventArgs());
        }

        /// <summary>
        /// The mode gets the level type whose Id equals the selected item's Tag, or null if none
        /// matches. Any exception, such as a null selection while types exist, is swallowed, and
        /// the previous type stays.
        /// </summary>
        private void LevelTypeChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var textblock = (TextBlock)levelTypeComboBox.SelectedItem;
                _createLevelMode._selectedLevelType = _createLevelMode._levelTypes.FirstOrDefault(x => x.Id.Equals(textblock.Tag));
            }
            catch { }
        }

        private void SetLevelType(LevelType levelType)
        {
            levelTypeComboBox.Items.Add(new TextBlock
            {
                Text = levelType.Name,
                Tag = levelType.Id
            });
        }
    }
}
