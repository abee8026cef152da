/*
 * Shows a modal dialog for the terracing settings and keeps its controls ready to be read after it
 * closes. The category combo box is filled from ProductCategory in enum order. Choosing a category
 * reloads the product-type combo box with that category's element types from the document. Four
 * length boxes are filled from TerracingSettings after converting from internal units. Each box
 * filters keystrokes, shows a bare number while focused and a unit-formatted text after losing
 * focus. Apply or Cancel sets ContinueTerracing and closes the window.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Terracing.Common;
using Terracing.Entities;

namespace Terracing.Interface
{
    /// <summary>
    /// WindowSettings.xaml
    /// </summary>
    public partial class WindowSettings : Window
    {
        /// <summary>
        /// Stays false unless Apply is clicked, so closing the window any other way also counts as
        /// cancelled.
        /// </summary>
        public bool ContinueTerracing = false;
        /// <summary>
        /// The combo box items are added in this order, and SelectedIndex is later cast straight
        /// back to ProductCategory, so item positions must match the enum's numeric values.
        /// </summary>
        List<ProductCategory> _categories = Enum.GetValues(typeof(ProductCategory)).Cast<ProductCategory>().ToList();

        public WindowSettings()
        {
            InitializeComponent();
            Title = MLService.Translate("titleTerracingSlope");
            SetIcon();

            foreach (var item in _categories)
            {
                // Labels come from resource keys built from the enum name, for example
                // "cbItemFloor" for Floor.
                var name = MLService.Translate($"cbItem{item.ToString()}");
                cbxCategory.Items.Add(new TextBlock { Text = name, Tag = (int)item });
            }

            int ver = Int32.Parse(GlobalVars.App.VersionNumber);
            // Below version 2022 the last category item is removed from the list. Parse throws if
            // VersionNumber is not a plain integer.
            if (ver < 2022) cbxCategory.Items.RemoveAt(cbxCategory.Items.Count - 1);

            // Stored lengths are in internal units and are converted to the document's display
            // units before being shown.
            txbTerracingStep.Text = GlobalVars.clOldConnector.ConvertFromInternalUnits(GlobalVars.Doc, Settings.TerracingSettings.Step, InternalUnitType.Length).ToString();
            txbHeightRoundOff.Text = GlobalVars.clOldConnector.ConvertFromInternalUnits(GlobalVars.Doc, Settings.TerracingSettings.HeightRoundOff, InternalUnitType.Length).ToString();
            txbOffsetFromStepElevation.Text = GlobalVars.clOldConnector.ConvertFromInternalUnits(GlobalVars.Doc, Settings.TerracingSettings.OffsetFromStepElevation, InternalUnitType.Length).ToString();
            txbOverlapping.Text = GlobalVars.clOldConnector.ConvertFromInternalUnits(GlobalVars.Doc, Settings.TerracingSettings.Overlapping, InternalUnitType.Length).ToString();

            // Setting the category selection fills the product-type list through
            // cbxCategory_SelectionChanged, so this must happen before the product-type lookup
            // below. An unknown category falls back to the first item.
            int index = _categories.FindIndex(x => x == Settings.TerracingSettings.ProductCategory);
            cbxCategory.SelectedIndex = (index >= 0 && index < _categories.Count) ? index : 0;

            if (Settings.TerracingSettings.ProductType == null)
            {
                cbxProductType.SelectedIndex = 0;
            }
            else
            {
                bool hasElement = false;

                // The stored type is found again by comparing display names with the item texts,
                // and the first match wins.
                for (int i = 0; i < cbxProductType.Items.Count; i++)
                {
                    var item = cbxProductType.Items[i] as TextBlock;

                    // An item that is not a TextBlock gives a null reference here. The catch skips
                    // that item.
                    try
                    {
                        if (item.Text.Equals(Settings.TerracingSettings.ProductType.Name.ToString()))
                        {
                            hasElement = true;
                            cbxProductType.SelectedIndex = i;
                            break;
                        }
                    }
                    catch { continue; }
                }

                // When no name matches, the first type in the sorted list is selected.
                if (!hasElement) cbxProductType.SelectedIndex = 0;
            }

            // Runs each box through its Update routine so the first display already shows
            // formatted text. The terracing step is also clamped at this point.
            txbTerracingStep_Update();
            txbHeightRoundOff_Update();
            txbOffsetFromStepElevation_Update();
            txbOverlapping_Update();
        }

        /// <summary>
        /// The configured icon is preferred. Otherwise an icon embedded in the executing assembly
        /// is loaded. Any failure is ignored and the window keeps no icon.
        /// </summary>
        private void SetIcon()
        {
            Icon = MultiLan.ResourceConfigurator.Icon;
            if (Icon == null)
            {
                try
                {
                    var assemblyName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
                    Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri($"pack://application:,,,/{assemblyName};component/Resources/environment.ico"));
                }
                catch { }
            }
        }

        /// <summary>
        /// Rebuilds the product-type list every time the category changes, so a type chosen earlier
        /// is lost.
        /// </summary>
        private void cbxCategory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            cbxProductType.Items.Clear();

            // An index of -1, or a category with no case below, leaves the type list empty.
            ProductCategory category = (ProductCategory)(cbxCategory.SelectedIndex);
            List<ElementType> types = new List<ElementType>();

            switch (category)
            {
                case ProductCategory.Floor:
                    types = new FilteredElementCollector(GlobalVars.Doc).WhereElementIsElementType().OfClass(typeof(FloorType)).Cast<FloorType>().ToList<ElementType>();
                    break;

                case ProductCategory.Roof:
                    types = new FilteredElementCollector(GlobalVars.Doc).WhereElementIsElementType().OfClass(typeof(RoofType)).Cast<RoofType>().ToList<ElementType>();
                    break;

                case ProductCategory.Ceiling:
                    types = new FilteredElementCollector(GlobalVars.Doc).WhereElementIsElementType().OfClass(typeof(CeilingType)).Cast<CeilingType>().ToList<ElementType>();
                    break;
            }

            // Sorting by name fixes which type index 0 means when a default is needed.
            types = types.OrderBy(x => x.Name).ToList();

            foreach (var type in types)
            {
                // The Tag keeps the type's ElementId. TerracingSettings looks the type up again by
                // the Text instead.
                var textBlock = new TextBlock { Text = type.Name, Tag = type.Id };
                cbxProductType.Items.Add(textBlock);
            }

            if (cbxProductType.Items.Count > 0)
                cbxProductType.SelectedIndex = 0;
        }

        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            // Closing without resetting anything keeps the control values readable for
            // TerracingSettings.SetSettingsByInterface after ShowDialog returns.
            ContinueTerracing = true;

            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            ContinueTerracing = false;
            this.Close();
        }

        #region Textbox

        #region "Texts selektieren bei Doppelklick"
        /// <summary>
        /// Selects the whole text on double click, so a new value replaces the old one.
        /// </summary>
        private void DoubleClickSelection(object sender, MouseButtonEventArgs e)
        {
            var item = (TextBox)sender;
            item.SelectAll();
        }
        #endregion

        #region "Terracing Step"
        private void txbTerracingStep_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The pattern matches any character that is not a digit, dot or comma. A match sets
            // Handled, which blocks that input. For example, "5" passes and "m" is rejected.
            Regex regex = new Regex("[^0-9.,]");
            e.Handled = regex.IsMatch(e.Text);

            if (e.Handled)
            {
                TextBox textBox = (TextBox)sender;
                // When input is rejected, spaces are also stripped from the current text. This
                // changes the text but not the caret.
                textBox.Text = textBox.Text.Trim().Replace(" ", string.Empty);
            }
        }

        private void txbTerracingStep_LostFocus(object sender, RoutedEventArgs e)
        {
            txbTerracingStep_Update();
        }

        private void txbTerracingStep_GotFocus(object sender, RoutedEventArgs e)
        {
            // Accepts a comma as decimal separator by turning it into a dot before parsing.
            string input = txbTerracingStep.Text.Replace(",", ".");

            double parseDouble = 0;
            // Reads the formatted text, which may include units, as an internal value. parseDouble
            // stays 0 if TryParse does not assign it.
            GlobalVars.clOldConnector.TryParse(input, GlobalVars.Units, InternalUnitType.Length, ref parseDouble);
            var varValue = GlobalVars.clOldConnector.ConvertFromInternalUnits(GlobalVars.Doc, parseDouble, InternalUnitType.Length);
            // Shows the bare number with a dot, without unit text, so the user edits only the
            // value. The caret goes to the end.
            txbTerracingStep.Text = varValue.ToString().Replace(",", ".");
            txbTerracingStep.CaretIndex = txbTerracingStep.Text.Length;
        }

        /// <summary>
        /// Runs on losing focus and once from the constructor. The text is parsed, limited and
        /// written back in external unit format.
        /// </summary>
        private void txbTerracingStep_Update()
        {
            string input = txbTerracingStep.Text.Replace(",", ".");

            double parseDouble = 0;
            GlobalVars.clOldConnector.TryParse(input, GlobalVars.Units, InternalUnitType.Length, ref parseDouble);

            const double max = 1000;
            // The limits apply to the parsed internal value before any conversion. A value of 2000
            // becomes 1000, and 0, negatives or 0.05 become 0.1.
            if (parseDouble > max) parseDouble = max;
            else if (parseDouble < 0.1) parseDouble = 0.1;

            var varValue = GlobalVars.clOldConnector.ConvertFromInternalUnits(GlobalVars.Doc, parseDouble, InternalUnitType.Length);
            double parsedBackToInt = GlobalVars.clOldConnector.ConvertToInternalUnits(GlobalVars.Doc, varValue, InternalUnitType.Length);

            // varValue is in display units, and ChangeTextToExternalUnitFormat adds the unit
            // formatting to it.
            txbTerracingStep.Text = GlobalVars.clOldConnector.ChangeTextToExternalUnitFormat(varValue.ToString().Replace(",", "."), GlobalVars.Units, InternalUnitType.Length);
        }
        #endregion

        #region "Height Round Off"
        private void txbHeightRoundOff_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Same filter as the terracing step box, so a minus sign cannot be typed.
            Regex regex = new Regex("[^0-9.,]");
            e.Handled = regex.IsMatch(e.Text);

            if (e.Handled)
            {
                TextBox textBox = (TextBox)sender;
                textBox.Text = textBox.Text.Trim().Replace(" ", string.Empty);
            }
        }

        private void txbHeightRoundOff_GotFocus(object sender, RoutedEventArgs e)
        {
            string input = txbHeightRoundOff.Text.Replace(",", ".");

            double parseDouble = 0;
            GlobalVars.clOldConnector.TryParse(input, GlobalVars.Units, InternalUnitType.Length, ref parseDouble);
            var varValue = GlobalVars.clOldConnector.ConvertFromInternalUnits(GlobalVars.Doc, parseDouble, InternalUnitType.Length);
            txbHeightRoundOff.Text = varValue.ToString().Replace(",", ".");
            txbHeightRoundOff.CaretIndex = txbHeightRoundOff.Text.Length;
        }

        private void txbHeightRoundOff_LostFocus(object sender, RoutedEventArgs e)
        {
            txbHeightRoundOff_Update();
        }

        /// <summary>
        /// Unlike the terracing step, this value is not clamped, so 0 passes through unchanged.
        /// </summary>
        private void txbHeightRoundOff_Update()
        {
            string input = txbHeightRoundOff.Text.Replace(",", ".");

            double parseDouble = 0;
            GlobalVars.clOldConnector.TryParse(input, GlobalVars.Units, InternalUnitType.Length, ref parseDouble);

            var varValue = GlobalVars.clOldConnector.ConvertFromInternalUnits(GlobalVars.Doc, parseDouble, InternalUnitType.Length);
            double parsedBackToInt = GlobalVars.clOldConnector.ConvertToInternalUnits(GlobalVars.Doc, varValue, InternalUnitType.Length);

            txbHeightRoundOff.Text = GlobalVars.clOldConnector.ChangeTextToExternalUnitFormat(varValue.ToString().Replace(",", "."), GlobalVars.Units, InternalUnitType.Length);
        }
        #endregion

        #region "Offset from Step Elevation"
        private void txbOffsetFromStepElevation_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The minus sign is allowed here, so the offset from the step elevation can be
            // negative.
            Regex regex = new Regex("[^0-9.,-]");
            e.Handled = regex.IsMatch(e.Text);

            if (e.Handled)
            {
                TextBox textBox = (TextBox)sender;
                textBox.Text = textBox.Text.Trim().Replace(" ", string.Empty);
            }
        }

        private void txbOffsetFromStepElevation_GotFocus(object sender, RoutedEventArgs e)
        {
            string input = txbOffsetFromStepElevation.Text.Replace(",", ".");

            double parseDouble = 0;
            GlobalVars.clOldConnector.TryParse(input, GlobalVars.Units, InternalUnitType.Length, ref parseDouble);
            var varValue = GlobalVars.clOldConnector.ConvertFromInternalUnits(GlobalVars.Doc, parseDouble, InternalUnitType.Length);
            txbOffsetFromStepElevation.Text = varValue.ToString().Replace(",", ".");
            txbOffsetFromStepElevation.CaretIndex = txbOffsetFromStepElevation.Text.Length;
        }

        private void txbOffsetFromStepElevation_LostFocus(object sender, RoutedEventArgs e)
        {
            txbOffsetFromStepElevation_Update();
        }

        /// <summary>
        /// No clamping, so negative and zero offsets are kept as parsed.
        /// </summary>
        private void txbOffsetFromStepElevation_Update()
        {
            string input = txbOffsetFromStepElevation.Text.Replace(",", ".");

            double parseDouble = 0;
            GlobalVars.clOldConnector.TryParse(input, GlobalVars.Units, InternalUnitType.Length, ref parseDouble);

            var varValue = GlobalVars.clOldConnector.ConvertFromInternalUnits(GlobalVars.Doc, parseDouble, InternalUnitType.Length);
            double parsedBackToInt = GlobalVars.clOldConnector.ConvertToInternalUnits(GlobalVars.Doc, varValue, InternalUnitType.Length);

            txbOffsetFromStepElevation.Text = GlobalVars.clOldConnector.ChangeTextToExternalUnitFormat(varValue.ToString().Replace(",", "."), GlobalVars.Units, InternalUnitType.Length);
        }
        #endregion

        #region "Overlapping"
        private void txbOverlapping_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Digits, dots and commas only, so the overlap cannot be entered as negative.
            Regex regex = new Regex("[^0-9.,]");
            e.Handled = regex.IsMatch(e.Text);

            if (e.Handled)
            {
                TextBox textBox = (TextBox)sender;
                textBox.Text = textBox.Text.Trim().Replace(" ", string.Empty);
            }
        }

        private void txbOverlapping_GotFocus(object sender, RoutedEventArgs e)
        {
            string input = txbOverlapping.Text.Replace(",", ".");

            double parseDouble = 0;
            GlobalVars.clOldConnector.TryParse(input, GlobalVars.Units, InternalUnitType.Length, ref parseDouble);
            var varValue = GlobalVars.clOldConnector.ConvertFromInternalUnits(GlobalVars.Doc, parseDouble, InternalUnitType.Length);
            txbOverlapping.Text = varValue.ToString().Replace(",", ".");
            txbOverlapping.CaretIndex = txbOverlapping.Text.Length;
        }

        private void txbOverlapping_LostFocus(object sender, RoutedEventArgs e)
        {
            txbOverlapping_Update();
        }

        /// <summary>
        /// Not clamped. Any value the parser accepts is shown and later stored.
        /// </summary>
        private void txbOverlapping_Update()
        {
            string input = txbOverlapping.Text.Replace(",", ".");

            double parseDouble = 0;
            GlobalVars.clOldConnector.TryParse(input, GlobalVars.Units, InternalUnitType.Length, ref parseDouble);

            var varValue = GlobalVars.clOldConnector.ConvertFromInternalUnits(GlobalVars.Doc, parseDouble, InternalUnitType.Length);
            double parsedBackToInt = GlobalVars.clOldConnector.ConvertToInternalUnits(GlobalVars.Doc, varValue, InternalUnitType.Length);

            txbOverlapping.Text = GlobalVars.clOldConnector.ChangeTextToExternalUnitFormat(varValue.ToString().Replace(",", "."), GlobalVars.Units, InternalUnitType.Length);
        }
        #endregion

        #endregion
    }
}
