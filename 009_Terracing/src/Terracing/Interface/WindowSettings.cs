/*
 * Dialog where the user picks a category and element type and edits four lengths for terracing.
 * The constructor fills the category list from CategoryKind, preselects the category and type held
 * in Main, and shows Main's lengths converted from internal units. Choosing a category reloads the
 * type list from the active document. Each length box accepts only digits, separators and minus,
 * shows a plain number while focused and a formatted one after losing focus. The caller reads
 * ContinueTerracing after the window closes to learn whether OK was pressed.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Media.TextFormatting;
using System.Windows.Controls.Primitives;
using System.Text.RegularExpressions;
using Autodesk.Revit.DB;
using MultiLan;
using Terracing.Properties;

#endregion

namespace Terracing.Interface
{
    /// <summary>
    /// Логика взаимодействия для WindowSettings.xaml
    /// </summary>
    public partial class WindowSettings : Window
    {
        /// <summary>
        /// Order matters: the category list is filled first, and selecting a category fills the
        /// type list through cbxCategory_SelectionChanged; only after that can Main.ProductType be
        /// looked up among the types.
        /// </summary>
        public WindowSettings()
        {
            this.InitializeComponent();
            this.Title = lang.titleTerracingSlope;
            this.setIcon();

            // Добавление возможных категорий
            foreach (CategoryKind item in this.productTypeList)
            {
                // Each entry shows the type label followed by the enum name, and its Tag keeps the
                // enum's numeric value.
                string text = lang.tbTypeName + item.ToString();
                this.cbxCategory.Items.Add(new TextBlock() { Text = text, Tag = (int) item });
            }

            // On Revit versions before 2022 the last category entry is dropped; VersionNumber must
            // parse as an integer, or int.Parse throws here.
            if (int.Parse(RevitContext.RevitApplication.VersionNumber) < 2022)
            {
                this.cbxCategory.Items.RemoveAt(this.cbxCategory.Items.Count - 1);
            }
            // The four boxes start from Main's stored values in internal units, converted for
            // display; the uppd calls at the end then reformat them.
            this.txbTerracingStep.Text = RevitContext.UnitsConverter.ConvertFromInternalUnits(RevitContext.ActiveDocument, Main.TerracingStep, InternalUnitType.UT_Length).ToString();
            this.txbHeightRoundOff.Text = RevitContext.UnitsConverter.ConvertFromInternalUnits(RevitContext.ActiveDocument, Main.HeightRoundOff, InternalUnitType.UT_Length).ToString();
            this.txbOffsetFromStepElevation.Text = RevitContext.UnitsConverter.ConvertFromInternalUnits(RevitContext.ActiveDocument, Main.OffsetFromStepElevation, InternalUnitType.UT_Length).ToString();
            this.txbOverlapping.Text = RevitContext.UnitsConverter.ConvertFromInternalUnits(RevitContext.ActiveDocument, Main.Overlapping, InternalUnitType.UT_Length).ToString();

            // FindIndex gives -1 when Main.CategoryType is not in the list, and the selection then
            // falls back to the first category.
            int index = this.productTypeList.FindIndex(item => item == Main.CategoryType);
            this.cbxCategory.SelectedIndex = index < 0 || index >= this.productTypeList.Count
                ? 0
                : index;

            // The type is matched by display name, because each item is a TextBlock whose Text is
            // the type name; the first exact match wins.
            if (Main.ProductType != null)
            {
                int i = 0;
                bool isFound = false;
                while (i < this.cbxProductType.Items.Count)
                {
                    var item = this.cbxProductType.Items[i];
                    TextBlock textBlock = item as TextBlock;
                    // An item that is not a TextBlock leaves textBlock null, and the resulting
                    // exception is swallowed so the search moves on to the next item.
                    try
                    {
                        if (textBlock.Text.Equals(Main.ProductType.Name.ToString()))
                        {
                            isFound = true;
                            this.cbxProductType.SelectedIndex = i;
                            break;
                        }
                    }
                    catch
                    {
                    }
                    i++;
                }
                // With no matching name, or below with no ProductType in Main, the first type is
                // selected.
                if (!isFound)
                {
                    this.cbxProductType.SelectedIndex = 0;
                }
            }
            else
            {
                this.cbxProductType.SelectedIndex = 0;
            }

            // Runs each box through its parser and formatter so the initial text looks the same as
            // it will after editing, including the 0.1 to 1000 range on the terracing step.
            this.uppdTerracingStep();
            this.uppdHeightRoundOff();
            this.uppdOffsetFromStepElevation();
            this.uppdOverlapping();
        }

        /// <summary>
        /// Prefers the shared ResourceConfigurator icon; otherwise loads icon.ico from this
        /// assembly's resources by pack URI, and if that fails the window keeps no icon.
        /// </summary>
        private void setIcon()
        {
            this.Icon = ResourceConfigurator.Icon;
            if (this.Icon == null)
            {
                try
                {
                    string resourceDllName = Assembly.GetExecutingAssembly().GetName().Name;
                    this.Icon = new BitmapImage(new Uri(@"pack://application:,,,/" + resourceDllName + ";component/icon.ico"));
                }
                catch { }
            }
        }

        /// <summary>
        /// Stays false unless the OK button closes the window, so closing it any other way reads as
        /// cancel.
        /// </summary>
        public bool ContinueTerracing = false;
        /// <summary>
        /// Every CategoryKind value in Enum.GetValues order; the constructor builds cbxCategory in
        /// this order, so list index and combo index line up.
        /// </summary>
        private List<CategoryKind> productTypeList = Enum.GetValues(typeof(CategoryKind)).Cast<CategoryKind>().ToList();

        /// <summary>
        /// Rebuilds cbxProductType from the active document's element types of the chosen category,
        /// sorted by name, with each TextBlock's Tag holding the type's ElementId.
        /// </summary>
        private void cbxCategory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.cbxProductType.Items.Clear();
            List<ElementType> productTypeList;

            // Casting the index treats combo position as the enum value, which holds while
            // CategoryKind values run 0, 1, 2 and so on with no gaps; an index of -1 matches no
            // case and leaves the list empty.
            CategoryKind categoryType = (CategoryKind)cbxCategory.SelectedIndex;

            productTypeList = new List<ElementType>();

            switch (categoryType)
            {
                case CategoryKind.Floor:
                    {
                        // OfClass narrows the collector to the type class, and the casts only
                        // widen the result to ElementType so all three branches fill one list
                        // type.
                        productTypeList = new FilteredElementCollector(RevitContext.ActiveDocument).WhereElementIsElementType()
                            .OfClass(typeof(FloorType)).Cast<FloorType>().Cast<ElementType>().ToList();
                        break;
                    }

                case CategoryKind.Roof:
                    {
                        productTypeList = new FilteredElementCollector(RevitContext.ActiveDocument).WhereElementIsElementType()
                            .OfClass(typeof(RoofType)).Cast<RoofType>().Cast<ElementType>().ToList();
                        break;
                    }

                case CategoryKind.Ceiling:
                    {
                        productTypeList = new FilteredElementCollector(RevitContext.ActiveDocument).WhereElementIsElementType()
                            .OfClass(typeof(CeilingType)).Cast<CeilingType>().Cast<ElementType>().ToList();
                        break;
                    }
            }
            productTypeList = productTypeList.OrderBy(item => item.Name).ToList();
            foreach (var type in productTypeList)
            {
                TextBlock textBlock = new TextBlock() { Text = type.Name };
                textBlock.Tag = type.Id;
                this.cbxProductType.Items.Add(textBlock);
            }

            // A category with no types leaves nothing selected.
            if (this.cbxProductType.Items.Count > 0)
            {
                this.cbxProductType.SelectedIndex = 0;
            }
        }

        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            ContinueTerracing = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            ContinueTerracing = false;
            this.Close();
        }

        /// <summary>
        /// Selects the whole text on double-click, acting on whichever TextBox raised the event.
        /// </summary>
        private void txbTerracingStep_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            textBox.SelectAll();
        }

        /// <summary>
        /// Rejects any typed text that contains a character other than a digit, '.', ',' or '-';
        /// for example 'a' is blocked while '5' or ',' goes through.
        /// </summary>
        private void txbTerracingStep_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex(@"[^0-9.,-]+");
            e.Handled = regex.IsMatch(e.Text);
            if (e.Handled)
            {
                TextBox textBox = (TextBox)sender;
                // When input is rejected, spaces are also stripped from the existing text.
                textBox.Text = textBox.Text.Trim().Replace(" ", string.Empty);
            }
        }

        private void txbTerracingStep_LostFocus(object sender, RoutedEventArgs e)
        {
            this.uppdTerracingStep();
        }

        /// <summary>
        /// On focus the formatted text is parsed back to an internal value and shown as a plain
        /// number in display units, with the caret at the end, ready to edit.
        /// </summary>
        private void txbTerracingStep_GotFocus(object sender, RoutedEventArgs e)
        {
            // Commas become dots before parsing so either decimal separator works.
            string updatedString = this.txbTerracingStep.Text.Replace(',', '.');
            double SelectedValue = 0;
            // SelectedValue starts at 0 because TryParse fills it by reference.
            RevitContext.UnitsConverter.TryParse(updatedString, RevitContext.ProjectUnits, InternalUnitType.UT_Length, ref SelectedValue);
            var FeetValue = RevitContext.UnitsConverter.ConvertFromInternalUnits(RevitContext.ActiveDocument, SelectedValue, InternalUnitType.UT_Length);
            this.txbTerracingStep.Text = FeetValue.ToString().Replace(',', '.');
            this.txbTerracingStep.CaretIndex = this.txbTerracingStep.Text.Length;
        }

        /// <summary>
        /// Parses the box in project units, clamps the internal value, converts it back to display
        /// units and writes it in the project's external unit format. Nothing in this window writes
        /// the result to Main; it stays in the text box.
        /// </summary>
        private void uppdTerracingStep()
        {
            string updatedString = this.txbTerracingStep.Text.Replace(',', '.');
            double SelectedValue = 0;
            RevitContext.UnitsConverter.TryParse(updatedString, RevitContext.ProjectUnits, InternalUnitType.UT_Length, ref SelectedValue);
            // The range applies to the internal value: a parsed 0.05 becomes 0.1 and 1500 becomes
            // 1000.
            double maxValue = 1000;
            if (SelectedValue > maxValue)
            {
                SelectedValue = maxValue;
            }
            else if (SelectedValue < 0.1)
            {
                SelectedValue = 0.1;
            }
            // Despite its name, FeetValue holds the value in display units after conversion from
            // internal units.
            double FeetValue = RevitContext.UnitsConverter.ConvertFromInternalUnits(RevitContext.ActiveDocument, SelectedValue, InternalUnitType.UT_Length);
            RevitContext.UnitsConverter.ConvertToInternalUnits(RevitContext.ActiveDocument, FeetValue, InternalUnitType.UT_Length);
            // The number is written with a dot separator before formatting, matching the
            // comma-to-dot handling on parse.
            this.txbTerracingStep.Text = RevitContext.UnitsConverter.ChangeTextToExternalUnitFormat(
            FeetValue.ToString().Replace(',', '.'), RevitContext.ProjectUnits, InternalUnitType.UT_Length);
        }

        /// <summary>
        /// Same input filter as the terracing step box.
        /// </summary>
        private void txbHeightRoundOff_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex(@"[^0-9.,-]+");
            e.Handled = regex.IsMatch(e.Text);
            if (e.Handled)
            {
                TextBox textBox = (TextBox)sender;
                textBox.Text = textBox.Text.Trim().Replace(" ", string.Empty);
            }
        }

        private void txbHeightRoundOff_LostFocus(object sender, RoutedEventArgs e)
        {
            this.uppdHeightRoundOff();
        }

        /// <summary>
        /// Same focus handling as the terracing step box: formatted text goes back to a plain,
        /// editable number.
        /// </summary>
        private void txbHeightRoundOff_GotFocus(object sender, RoutedEventArgs e)
        {
            string updatedString = this.txbHeightRoundOff.Text.Replace(',', '.');
            double SelectedValue = 0;
            RevitContext.UnitsConverter.TryParse(updatedString, RevitContext.ProjectUnits, InternalUnitType.UT_Length, ref SelectedValue);
            var FeetValue = RevitContext.UnitsConverter.ConvertFromInternalUnits(RevitContext.ActiveDocument, SelectedValue, InternalUnitType.UT_Length);
            this.txbHeightRoundOff.Text = FeetValue.ToString().Replace(',', '.');
            this.txbHeightRoundOff.CaretIndex = this.txbHeightRoundOff.Text.Length;
        }

        /// <summary>
        /// Parses and reformats the height round-off; unlike the terracing step no range is
        /// applied, so any parsed value, negative included, is kept.
        /// </summary>
        private void uppdHeightRoundOff()
        {
            string updatedString = this.txbHeightRoundOff.Text.Replace(',', '.');
            double SelectedValue = 0;
            RevitContext.UnitsConverter.TryParse(updatedString, RevitContext.ProjectUnits, InternalUnitType.UT_Length, ref SelectedValue);
            double FeetValue = RevitContext.UnitsConverter.ConvertFromInternalUnits(RevitContext.ActiveDocument, SelectedValue, InternalUnitType.UT_Length);
            RevitContext.UnitsConverter.ConvertToInternalUnits(RevitContext.ActiveDocument, FeetValue, InternalUnitType.UT_Length);
            this.txbHeightRoundOff.Text = RevitContext.UnitsConverter.ChangeTextToExternalUnitFormat(
            FeetValue.ToString().Replace(',', '.'), RevitContext.ProjectUnits, InternalUnitType.UT_Length);
        }

        /// <summary>
        /// Same input filter as the other length boxes.
        /// </summary>
        private void txbOffsetFromStepElevation_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex(@"[^0-9.,-]+");
            e.Handled = regex.IsMatch(e.Text);
            if (e.Handled)
            {
                TextBox textBox = (TextBox)sender;
                textBox.Text = textBox.Text.Trim().Replace(" ", string.Empty);
            }
        }

        private void txbOffsetFromStepElevation_LostFocus(object sender, RoutedEventArgs e)
        {
            this.uppdOffsetFromStepElevation();
        }

        /// <summary>
        /// Same focus handling as the other length boxes.
        /// </summary>
        private void txbOffsetFromStepElevation_GotFocus(object sender, RoutedEventArgs e)
        {
            string updatedString = this.txbOffsetFromStepElevation.Text.Replace(',', '.');
            double SelectedValue = 0;
            RevitContext.UnitsConverter.TryParse(updatedString, RevitContext.ProjectUnits, InternalUnitType.UT_Length, ref SelectedValue);
            var FeetValue = RevitContext.UnitsConverter.ConvertFromInternalUnits(RevitContext.ActiveDocument, SelectedValue, InternalUnitType.UT_Length);
            this.txbOffsetFromStepElevation.Text = FeetValue.ToString().Replace(',', '.');
            this.txbOffsetFromStepElevation.CaretIndex = this.txbOffsetFromStepElevation.Text.Length;
        }

        /// <summary>
        /// Parses and reformats the offset with no range applied, so a negative offset is kept.
        /// </summary>
        private void uppdOffsetFromStepElevation()
        {
            string updatedString = this.txbOffsetFromStepElevation.Text.Replace(',', '.');
            double SelectedValue = 0;
            RevitContext.UnitsConverter.TryParse(updatedString, RevitContext.ProjectUnits, InternalUnitType.UT_Length, ref SelectedValue);
            double FeetValue = RevitContext.UnitsConverter.ConvertFromInternalUnits(RevitContext.ActiveDocument, SelectedValue, InternalUnitType.UT_Length);
            RevitContext.UnitsConverter.ConvertToInternalUnits(RevitContext.ActiveDocument, FeetValue, InternalUnitType.UT_Length);
            this.txbOffsetFromStepElevation.Text = RevitContext.UnitsConverter.ChangeTextToExternalUnitFormat(
            FeetValue.ToString().Replace(',', '.'), RevitContext.ProjectUnits, InternalUnitType.UT_Length);
        }

        /// <summary>
        /// Same input filter as the other length boxes.
        /// </summary>
        private void txbOverlapping_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex(@"[^0-9.,-]+");
            e.Handled = regex.IsMatch(e.Text);
            if (e.Handled)
            {
                TextBox textBox = (TextBox)sender;
                textBox.Text = textBox.Text.Trim().Replace(" ", string.Empty);
            }
        }

        private void txbOverlapping_LostFocus(object sender, RoutedEventArgs e)
        {
            this.uppdOverlapping();
        }

        /// <summary>
        /// Same focus handling as the other length boxes.
        /// </summary>
        private void txbOverlapping_GotFocus(object sender, RoutedEventArgs e)
        {
            string updatedString = this.txbOverlapping.Text.Replace(',', '.');
            double SelectedValue = 0;
            RevitContext.UnitsConverter.TryParse(updatedString, RevitContext.ProjectUnits, InternalUnitType.UT_Length, ref SelectedValue);
            var FeetValue = RevitContext.UnitsConverter.ConvertFromInternalUnits(RevitContext.ActiveDocument, SelectedValue, InternalUnitType.UT_Length);
            this.txbOverlapping.Text = FeetValue.ToString().Replace(',', '.');
            this.txbOverlapping.CaretIndex = this.txbOverlapping.Text.Length;
        }

        /// <summary>
        /// Parses and reformats the overlapping length with no range applied.
        /// </summary>
        private void uppdOverlapping()
        {
            string updatedString = this.txbOverlapping.Text.Replace(',', '.');
            double SelectedValue = 0;
            RevitContext.UnitsConverter.TryParse(updatedString, RevitContext.ProjectUnits, InternalUnitType.UT_Length, ref SelectedValue);
            double FeetValue = RevitContext.UnitsConverter.ConvertFromInternalUnits(RevitContext.ActiveDocument, SelectedValue, InternalUnitType.UT_Length);
            RevitContext.UnitsConverter.ConvertToInternalUnits(RevitContext.ActiveDocument, FeetValue, InternalUnitType.UT_Length);
            this.txbOverlapping.Text = RevitContext.UnitsConverter.ChangeTextToExternalUnitFormat(
            FeetValue.ToString().Replace(',', '.'), RevitContext.ProjectUnits, InternalUnitType.UT_Length);
        }
    }
}
