/*
 * Dialog that gathers a family name, a Revit category and a material method for one Rhino object,
 * then asks the view model to create a family from them. The DataContext must be an
 * ExternalCivilDataViewModel: SetInitial or SetSavedData bind both comboboxes to it and fill the
 * controls, either from the Rhino object and document or from values kept in WindowsData. On OK,
 * the chosen import method, material and graphics style are written onto the Rhino object before
 * CreateNewFamily runs. A returned symbol's id is then stored on that object and the grouped
 * family combobox in the panel is refreshed. Cancel clears the object's IsNewFamily flag.
 */
using Autodesk.Revit.DB;
using GroupedCmbForRevitFamilies;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using InsertCivilData.Entities.Views.Misc.Components;
using MultiLan;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MessageBox = System.Windows.MessageBox;
using TextBox = System.Windows.Controls.TextBox;

namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.View
{
    /// <summary>
    /// Interaction logic for CreateNewFamilyWindow.xaml
    /// </summary>
    public partial class CreateNewFamilyWindow : Window , ICloseable
    {
        public ICloseable _parent { get; private set; }
        /// <summary>
        /// The combobox and panel are kept only so they can be handed to RefreshGroupCombobox after
        /// a family is created.
        /// </summary>
        private GroupedRevitCmb _familyCombobox;
        /// <summary>
        /// Shared with the caller and changed in place by the OK, Cancel and selection handlers.
        /// </summary>
        RhinoObject _rhinoObj;
        private DockPanel _panel;
        private Document _doc;

        public CreateNewFamilyWindow(DockPanel panel, GroupedRevitCmb familyCombobox, RhinoObject rhinoObj, Document doc, ICloseable parent)
        {
            InitializeComponent();

            SetIcon();

            _familyCombobox = familyCombobox;
            _rhinoObj = rhinoObj;
            _panel = panel;
            _doc = doc;
            _parent = parent;

            // For the "Curves" category the materials grid is disabled, which also makes
            // Button_Ok_Click skip reading it; the line style grid stays enabled for every
            // category.
            if(_rhinoObj.Category == "Curves")
            {
                dgRhinoRevitMaterials.IsEnabled = false;
                dgRhinoRevitLineStyles.IsEnabled = true;
            }
            else
            {
                dgRhinoRevitMaterials.IsEnabled = true;
                dgRhinoRevitLineStyles.IsEnabled = true;
            }

            var t1 = _rhinoObj.IsReplaceMaterial;
            var t2 = _rhinoObj.IsReplaceGraphicsStyle;
        }

        /// <summary>
        /// Uses the shared ResourceConfigurator icon and falls back to a GIF packed in the
        /// executing assembly; if loading that fails, the window simply has no icon.
        /// </summary>
        private void SetIcon()
        {
            Icon = ResourceConfigurator.Icon;
            if (Icon == null)
            {
                try
                {
                    var assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
                    Icon = new BitmapImage(new Uri("pack://application:,,,/" + assemblyName + ";component/Resources/Gif.gif"));
                }
                catch { }
            }
        }


        /// <summary>
        /// Restores the dialog from values held in WindowsData; the bindings are set first so Items
        /// is filled before the matching loops run, and if no item matches, the selection is left
        /// unchanged.
        /// </summary>
        public void SetSavedData()
        {
            System.Windows.Data.Binding pBinding_1 = new System.Windows.Data.Binding(nameof(ExternalCivilDataViewModel.FamilyCategoriesList));

            pBinding_1.Mode = BindingMode.TwoWay;
            pBinding_1.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

            CategoryCombobox.SetBinding(ComboBox.ItemsSourceProperty, pBinding_1);

            System.Windows.Data.Binding pBinding_2 = new System.Windows.Data.Binding("AppliedMaterialsForRevit");

            pBinding_2.Mode = BindingMode.TwoWay;
            pBinding_2.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

            AppliedMaterialsCombobox.SetBinding(ComboBox.ItemsSourceProperty, pBinding_2);


            FamilyNameTextBox.Text = WindowsData.NewFamilyName;

            //category
            foreach (CategoryInstance item in CategoryCombobox.Items)
            {
                // The category is matched by name here, whereas SetInitial matches by built-in
                // category.
                if (item.Name == WindowsData.NewFamilyCategoryName)
                {
                    CategoryCombobox.SelectedItem = item;
                    break;
                }
            }

            foreach (var item in AppliedMaterialsCombobox.Items)
            {
                if (item.ToString() == WindowsData.NewFAmilyAppliedMaterialName)
                {
                    AppliedMaterialsCombobox.SelectedItem = item;
                    break;
                }
            }

            // Colour group boxes are shown only for "Display Color", the same rule
            // AppliedMaterialsCombobox_SelectionChanged applies.
            if (WindowsData.NewFAmilyAppliedMaterialName == "Display Color")
            {

                gbSurfaceColor.Visibility = Visibility.Visible;
                gbLineColor.Visibility = Visibility.Visible;
            }
            else
            {
                gbSurfaceColor.Visibility = Visibility.Hidden;
                gbLineColor.Visibility = Visibility.Hidden;
            }

            // Passes the Rhino object to the view model once the selections are made.
            var mwm = DataContext as ExternalCivilDataViewModel;
            mwm.SetMaterialData(_rhinoObj);

        }

        /// <summary>
        /// Fills the dialog from the Rhino object itself, and the whole body runs inside a
        /// catch-all, so an exception at any step ends initialisation quietly with the later steps
        /// not done.
        /// </summary>
        public void SetInitial()
        {
            System.Windows.Data.Binding pBinding_1 = new System.Windows.Data.Binding(nameof(ExternalCivilDataViewModel.FamilyCategoriesList));

            pBinding_1.Mode = BindingMode.TwoWay;
            pBinding_1.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

            CategoryCombobox.SetBinding(ComboBox.ItemsSourceProperty, pBinding_1);

            System.Windows.Data.Binding pBinding_2 = new System.Windows.Data.Binding("AppliedMaterialsForRevit");

            pBinding_2.Mode = BindingMode.TwoWay;
            pBinding_2.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

            AppliedMaterialsCombobox.SetBinding(ComboBox.ItemsSourceProperty, pBinding_2);


            try
            {

                // Maps ImportMaterialAs to combobox text: By_Category to "Category",
                // By_Rhino_Display_Color to "Rhino Display Color", By_Manually to "Display Color"
                // with the colour boxes shown, and any other value to "Category"; Button_Ok_Click
                // maps the text back.
                if (_rhinoObj.ImportMaterialAs == ImportMaterialAs.By_Category)
                {
                    gbSurfaceColor.Visibility = Visibility.Hidden;
                    gbLineColor.Visibility = Visibility.Hidden;
                    foreach (var item in AppliedMaterialsCombobox.Items)
                    {
                        if (item.ToString() == "Category")
                        {
                            AppliedMaterialsCombobox.SelectedItem = item;
                            break;
                        }
                    }
                }
                else if (_rhinoObj.ImportMaterialAs == ImportMaterialAs.By_Rhino_Display_Color)
                {
                    gbSurfaceColor.Visibility = Visibility.Hidden;
                    gbLineColor.Visibility = Visibility.Hidden;
                    foreach (var item in AppliedMaterialsCombobox.Items)
                    {
                        if (item.ToString() == "Rhino Display Color")
                        {
                            AppliedMaterialsCombobox.SelectedItem = item;
                            break;
                        }
                    }
                }
                else if (_rhinoObj.ImportMaterialAs == ImportMaterialAs.By_Manually)
                {
                    gbSurfaceColor.Visibility = Visibility.Visible;
                    gbLineColor.Visibility = Visibility.Visible;
                    foreach (var item in AppliedMaterialsCombobox.Items)
                    {
                        if (item.ToString() == "Display Color")
                        {
                            AppliedMaterialsCombobox.SelectedItem = item;
                            break;
                        }
                    }
                }
                else
                {
                    foreach (var item in AppliedMaterialsCombobox.Items)
                    {
                        if (item.ToString() == "Category")
                        {
                            AppliedMaterialsCombobox.SelectedItem = item;
                            break;
                        }
                    }
                }




                // For an object that already has a created family, name and category come from
                // that symbol; if the element is not a FamilySymbol, the cast throws and the catch
                // ends initialisation.
                if (_rhinoObj.IsNewFamily)
                {
                    FamilySymbol fam = (FamilySymbol)_doc.GetElement(_rhinoObj.NewFamilyId);
                    FamilyNameTextBox.Text = fam.FamilyName;


                    //category
                    foreach (CategoryInstance item in CategoryCombobox.Items)
                    {
                        if (item.BuildInCategory == fam.Category.BuiltInCategory)
                        {
                            CategoryCombobox.SelectedItem = item;
                            break;
                        }
                    }

                    // If the family's category is not in the list, Generic Model is used; if
                    // Generic Model is missing too, FirstOrDefault yields null and nothing is
                    // selected.
                    if(CategoryCombobox.SelectedItem == null)
                    {
                        var item = CategoryCombobox.Items.Cast<CategoryInstance>().Where(x => x.BuildInCategory == BuiltInCategory.OST_GenericModel).FirstOrDefault();
                        CategoryCombobox.SelectedItem = item;
                    }
                }
                else
                {
                    // Without an existing family, the name starts blank and the category defaults
                    // to Generic Model.
                    FamilyNameTextBox.Text = string.Empty;

                    //category
                    var item = CategoryCombobox.Items.Cast<CategoryInstance>().Where(x => x.BuildInCategory == BuiltInCategory.OST_GenericModel).FirstOrDefault();
                    CategoryCombobox.SelectedItem = item;
                }


                var mwm = DataContext as ExternalCivilDataViewModel;
                mwm.SetMaterialData(_rhinoObj);

            }
            catch
            {

            }
        }

        /// <summary>
        /// Once the name and category checks pass, the window closes whether or not CreateNewFamily
        /// returned a symbol.
        /// </summary>
        private void Button_Ok_Click(object sender, RoutedEventArgs e)
        {
            if (String.IsNullOrEmpty(FamilyNameTextBox.Text))
            {
                MessageBox.Show("Please enter the Family Name", "RhinoImport", MessageBoxButton.OK);
                return;
            }

            if (CategoryCombobox.SelectedItem == null)
            {
                MessageBox.Show("Please select a category", "RhinoImport", MessageBoxButton.OK);
                return;
            }

            // An empty selection or unknown text falls back to By_Category; for example "Rhino
            // Display Color" becomes By_Rhino_Display_Color.
            var importMethod = ImportMaterialAs.By_Category;
            if (AppliedMaterialsCombobox.SelectedItem != null)
            {
                switch (AppliedMaterialsCombobox.SelectedItem.ToString())
                {
                    case "Display Color":
                        importMethod = ImportMaterialAs.By_Manually;
                        break;
                    case "Rhino Display Color":
                        importMethod = ImportMaterialAs.By_Rhino_Display_Color;
                        break;
                    case "Category":
                        importMethod = ImportMaterialAs.By_Category;
                        break;
                    default:
                        importMethod = ImportMaterialAs.By_Category;
                        break;
                }
            }
            else
            {
                importMethod = ImportMaterialAs.By_Category;
            }
  

            _rhinoObj.ImportMaterialAs = importMethod;

            // This category id is passed to CreateNewFamily and, on success, stored as
            // CategoryForFamilyForReplace.
            var revitCategoryId = (CategoryCombobox.SelectedItem as CategoryInstance).ElementId.Value;

            // The default material name is the colour name of RhinoDisplayColor plus "_Color"; a
            // matched Revit material replaces it below.
            string materialName = _rhinoObj.GetColorName(_rhinoObj.RhinoDisplayColor) + "_Color";
            // Material rows are read only for the manual method with an enabled grid; rows are
            // visited in order, so the last row whose name differs from DefaultMaterial() decides
            // IsReplaceMaterial, Material and materialName.
            if (dgRhinoRevitMaterials.IsEnabled && importMethod == ImportMaterialAs.By_Manually)
            {
                foreach (var item in dgRhinoRevitMaterials.Items)
                {
                    var item_RhinoStyle = item as RhinoStyle;
                    if (item_RhinoStyle.RevitObjectName != (DataContext as ExternalCivilDataViewModel).DefaultMaterial())
                    {
                        var mwm = DataContext as ExternalCivilDataViewModel;
                        var selectedMaterial = mwm.FindMaterialByName(item_RhinoStyle.RevitObjectName);
                        if (selectedMaterial != null)
                        {
                            _rhinoObj.IsReplaceMaterial = true;
                            _rhinoObj.Material = selectedMaterial;
                            materialName = selectedMaterial.Name;

                        }
                        else
                        {
                            _rhinoObj.IsReplaceMaterial = false;
                        }
                    }
                }
            }


            // Each row's name is matched without regard to case against the subcategories of
            // OST_Lines, and the match's projection graphics style is used; as with materials, the
            // last row decides IsReplaceGraphicsStyle.
            if (dgRhinoRevitLineStyles.IsEnabled)
            {
                foreach (RhinoStyle item in dgRhinoRevitLineStyles.Items)
                {
                    GraphicsStyle selectedGraphicsStyle = null;

                    Categories modelCategories = this._doc.Settings.Categories;

                    Category ModelLinesCategory = modelCategories[BuiltInCategory.OST_Lines];

                    Category selectedCategory = ModelLinesCategory.SubCategories.Cast<Category>().FirstOrDefault(x => x.Name.Equals(item.RevitObjectName, StringComparison.InvariantCultureIgnoreCase));
                    if (selectedCategory != null)
                    {
                        selectedGraphicsStyle = selectedCategory.GetGraphicsStyle(GraphicsStyleType.Projection);
                    }

                    if (selectedGraphicsStyle != null)
                    {
                        _rhinoObj.IsReplaceGraphicsStyle = true;
                        _rhinoObj.GraphicsStyle = selectedGraphicsStyle;
                    }
                    else
                    {
                        _rhinoObj.IsReplaceGraphicsStyle = false;
                    }
                }
            }



            // A null result leaves the object's new-family fields and the family combobox
            // unchanged.
            FamilySymbol familySymbol = (DataContext as ExternalCivilDataViewModel).CreateNewFamily(_rhinoObj, revitCategoryId, FamilyNameTextBox.Text, materialName);

            if (familySymbol != null)
            {
                _rhinoObj.CategoryForFamilyForReplace = revitCategoryId;

                _rhinoObj.IsNewFamily = true;
                // Storing the id lets a later SetInitial reload this family's name and category.
                _rhinoObj.NewFamilyId = familySymbol.Id;

                var mwm = DataContext as ExternalCivilDataViewModel;
                // The symbol id is narrowed to int for RefreshGroupCombobox.
                mwm.RefreshGroupCombobox(_familyCombobox, (int)familySymbol.Id.Value, _panel);

            }

            
            Close();
        }

        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Resetting IsNewFamily makes a later SetInitial start from a blank name and Generic
            // Model.
            _rhinoObj.IsNewFamily = false;
            Close();
        }

        private void CategoryCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// "Display Color" shows the colour boxes, "Rhino Display Color" sets IsReplaceMaterial and
        /// every other choice clears it; an empty selection hides the boxes and leaves
        /// IsReplaceMaterial as it was.
        /// </summary>
        private void AppliedMaterialsCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (AppliedMaterialsCombobox.SelectedItem != null)
            {
                if (AppliedMaterialsCombobox.SelectedItem.ToString() == "Display Color")
                {
                    gbSurfaceColor.Visibility = Visibility.Visible;
                    gbLineColor.Visibility = Visibility.Visible;
                }
                else
                {
                    gbSurfaceColor.Visibility = Visibility.Hidden;
                    gbLineColor.Visibility = Visibility.Hidden;
                }

                if (AppliedMaterialsCombobox.SelectedItem.ToString() == "Rhino Display Color")
                {
                    _rhinoObj.IsReplaceMaterial = true;
                }
                else
                {
                    _rhinoObj.IsReplaceMaterial = false;
                }
            }
            else
            {
                gbSurfaceColor.Visibility = Visibility.Hidden;
                gbLineColor.Visibility = Visibility.Hidden;
            }

                

        }

        /// <summary>
        /// Material picking is handled by the view model, which receives this window.
        /// </summary>
        private void SelectMaterialButton_Click(object sender, RoutedEventArgs e)
        {
            var mwm = DataContext as ExternalCivilDataViewModel;
            mwm.SelectMaterial(this);
        }

        /// <summary>
        /// Clears the view model's static IsRestart flag once the window has rendered its content.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            if (ExternalCivilDataViewModel.IsRestart)
            {
                ExternalCivilDataViewModel.IsRestart = false;
            }
        }


        //Not in use now
        private void dgRhinoRevitMaterials_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (sender == null) return;

            if (e.EditingElement is TextBox tb) {
                string? currentMaterialName = tb.Text;
                if (currentMaterialName != null && !IsSelectedMaterialIsValid(currentMaterialName))
                {
                    Autodesk.Revit.UI.TaskDialog.Show(RhinoImport.Translation.Dictionary.titleEnvironment, RhinoImport.Translation.Dictionary.taskDialogMaterialsContent);
                    Dispatcher.BeginInvoke(() => {
                        (sender as Control)?.Focus();
                    });
                    return;
                }
            }

        }
        /// <summary>
        /// Validity is decided entirely by the view model's CheckIfMaterialIsValid.
        /// </summary>
        private bool IsSelectedMaterialIsValid(string currentMaterialName)
        {
            var mwm = DataContext as ExternalCivilDataViewModel;
            return mwm.CheckIfMaterialIsValid(currentMaterialName);
        }

        /// <summary>
        /// When a material text box loses focus holding a name the view model rejects, a Revit
        /// TaskDialog is shown and focus is queued back to the box through the dispatcher, so it
        /// runs after the current focus change; non-TextBox senders are ignored.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (sender == null) return;

            if (sender is TextBox tb) {
                string? currentMaterialName = tb.Text;
                if (currentMaterialName != null && !IsSelectedMaterialIsValid(currentMaterialName))
                {
                    Autodesk.Revit.UI.TaskDialog.Show(RhinoImport.Translation.Dictionary.titleEnvironment, RhinoImport.Translation.Dictionary.taskDialogMaterialsContent);
                    Dispatcher.BeginInvoke(() => {
                        (sender as Control)?.Focus();
                    });
                    return;
                }
            }

        }
    }
}
