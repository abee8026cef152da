/*
 * A WPF dialog that edits how one or more Rhino objects will be imported into a Revit document: as
 * a category with a material mode, as a system floor-like type, or as a replacement family, plus
 * optional per-parameter values. The constructor stores the objects, the parent data grid, the
 * document and the parent window, and sets the starting radio state. SetInitialValues or
 * SetSavedData (both public) then bind the category and material combo boxes to the view model
 * held in DataContext and preselect items. Selection handlers toggle which controls are shown or
 * enabled, and rebuild the parameter panel by calling SetParameters and then
 * GenerateRevitParametersUI. The OK handler reads the panel back, validates the chosen category
 * with CanCreateChecker, writes the choices onto every object, then commits the parent grid and
 * closes.
 */
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using InsertCivilData.Entities.Views.Misc.Components;
using MultiLan;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using RhinoImport.Translation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.View
{
    public partial class ImportRhinoSettingsWindow : Window, ICloseable
    {
        /// <summary>
        /// The objects being edited. SetSavedData may swap in the saved list. Many methods read
        /// FirstOrDefault() and use the result directly, so they expect at least one object.
        /// </summary>
        private List<RhinoObject> _rhinoObjs;
        /// <summary>
        /// Rows shown in the parameter panel, filled by SetParameters. The list is either the first
        /// object's own RevitParameters (the same instance) or a freshly built list. It stays null
        /// until SetParameters runs, so GenerateRevitParametersUI and the height calculation depend
        /// on that call having happened first.
        /// </summary>
        private List<RevitParameterInstance> _revitParameters;
        /// <summary>
        /// Copied from the view model's ParameterGroups each time GenerateRevitParametersUI runs.
        /// Used to lay out the expanders and to estimate the window height.
        /// </summary>
        private List<Autodesk.Revit.DB.ForgeTypeId> _parameterGroups;
        /// <summary>
        /// The parent window's grid. The OK handler commits its pending row edit and refreshes it
        /// so the rows show the values just written onto the objects.
        /// </summary>
        private DataGrid _datagrid;
        private Autodesk.Revit.DB.Document _doc;

        /// <summary>
        /// These flags start true and are only ever cleared, by SetInitialValues, when none of the
        /// objects' first shapes passes the matching view-model geometry check. Nothing sets them
        /// back to true, so they keep controls disabled for the window's lifetime.
        /// </summary>
        private bool IsValidForMaterial;
        private bool IsValidForFamily;
        private bool IsValidForGraphicStyle;

        /// <summary>
        /// Assigns DataContext before InitializeComponent, so the XAML bindings resolve against the
        /// view model when the controls are created. Every named control is touched only after
        /// InitializeComponent, because the fields behind those names are assigned there. The
        /// window starts in category mode unless a single object is flagged ImportAsFamily.
        /// </summary>
        public ImportRhinoSettingsWindow(List<RhinoObject> rninoObjects, DataGrid dataGrid, Autodesk.Revit.DB.Document doc, ICloseable parent, object dataContext)
        {
            this.DataContext = dataContext;
            _datagrid = dataGrid;
            _doc = doc;
            _parent = parent;
            _rhinoObjs = rninoObjects;

            InitializeComponent();
            IsValidForMaterial = true;
            IsValidForFamily = true;
            IsValidForGraphicStyle = true;

            SetIcon();

            // The count is appended directly to the XAML title with no separator. For example,
            // three objects add "3 items" to the end of whatever the title already holds.
            if (_rhinoObjs.Count > 1)
                this.Title += _rhinoObjs.Count + " items";

            new CanCreateChecker(doc, rninoObjects);

            // With one object the radio buttons mirror its flags. ImportAsCategory wins if both
            // flags are true, and category mode is the fallback when neither is set.
            if (rninoObjects.Count == 1)
            {
                CreateNewFamilyButton.IsEnabled = true;
                var rninoObj = rninoObjects.FirstOrDefault();

                if (rninoObj.ImportAsCategory)
                    importAsCategoryRB.IsChecked = true;
                else if (rninoObj.ImportAsFamily)
                    importAsFamily.IsChecked = true;
                else
                    importAsCategoryRB.IsChecked = true;

                // Objects whose Category equals the parent window type's groupsName have the
                // material grid disabled. The OK handler skips disabled grids, so no material
                // replacement is written for them. The line-style grid is enabled in both
                // branches.
                if (rninoObj.Category == RhinoStuffWindow.groupsName)
                {
                    dgRhinoRevitMaterials.IsEnabled = false;
                    dgRhinoRevitLineStyles.IsEnabled = true;
                }
                else
                {
                    dgRhinoRevitMaterials.IsEnabled = true;
                    dgRhinoRevitLineStyles.IsEnabled = true;
                }
            }
            else
            {
                // Several objects always open in category mode, and family creation is unavailable
                // because the create-family window works on a single object.
                importAsCategoryRB.IsChecked = true;
                CreateNewFamilyButton.IsEnabled = false;
            }
            // The parameter panel stays collapsed until IsSetParametersCheckBox is checked, which
            // also resizes the window.
            RevitParametersGroupBox.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The owning window. GenerateRevitParametersUI casts it to RhinoStuffWindow, so any other
        /// ICloseable passed here fails with an InvalidCastException there.
        /// </summary>
        public ICloseable _parent { get; private set; }

        /// <summary>
        /// Returns the live list rather than a copy, including the list swapped in by SetSavedData,
        /// so callers see and cause the same changes as this window.
        /// </summary>
        public List<RhinoObject> GetSelectRhinoObjet()
        {
            return _rhinoObjs;
        }

        /// <summary>
        /// Prefers the shared ResourceConfigurator icon. Only when that is null does it build a URI
        /// from the resource assembly, ";component/" and the executing assembly's name plus ".ico".
        /// Any exception from that fallback leaves the window without an icon.
        /// </summary>
        private void SetIcon()
        {
            this.Icon = ResourceConfigurator.Icon;

            if (Icon == null)
            {
                try
                {
                    string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
                    this.Icon = new BitmapImage(new Uri(Application.ResourceAssembly + ";component/" + assemblyName + ".ico"));
                }
                catch { }
            }
        }

        /// <summary>
        /// Asks the view model to place the family picker inside dpForFamily, identified by its
        /// Name. Exceptions are discarded, so dpForFamily can stay empty. The code after the call
        /// in importAFamily_Checked still reads Children[0].
        /// </summary>
        public void SetFamilyCombobox()
        {
            try
            {
                ((ExternalCivilDataViewModel)DataContext).AddFamilyCombobox(this, dpForFamily.Name);
            }
            catch { }
        }

        /// <summary>
        /// Restores the window from the static WindowsData snapshot instead of from the objects'
        /// own properties. The steps are: radio state, combo box bindings, name-based selections,
        /// colour group visibility, duplicate and family choices, and the system-family checkbox.
        /// Material data is pushed for the first object last.
        /// </summary>
        public void SetSavedData()
        {
            // When a snapshot list exists it replaces the constructor's list. From then on, every
            // edit and the OK handler apply to the snapshot's objects.
            if (RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.WindowsData.RhinoObjects != null)
            {
                _rhinoObjs = RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.WindowsData.RhinoObjects;
            }

            importAsCategoryRB.IsChecked = RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.WindowsData.IsImportAsCategoryChecked;
            importAsFamily.IsChecked = RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.WindowsData.IsimportAsFamilyChecked;
            
            // The binding path is relative to DataContext, so the view model must already be
            // assigned. The loop below scans CategoryCombobox.Items, so it relies on this binding
            // having filled the items.
            System.Windows.Data.Binding itemsSourceBindingC = new System.Windows.Data.Binding(nameof(ExternalCivilDataViewModel.CategoriesList));
            itemsSourceBindingC.Mode = System.Windows.Data.BindingMode.TwoWay;
            itemsSourceBindingC.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
            CategoryCombobox.SetBinding(ItemsControl.ItemsSourceProperty, itemsSourceBindingC);

            // This path is a string literal, unlike the nameof used above, so renaming the
            // view-model property is not caught at compile time and the combo box would simply
            // stay empty.
            System.Windows.Data.Binding itemsSourceBindingM = new System.Windows.Data.Binding("MaterialsComboboxItemSource");
            itemsSourceBindingM.Mode = System.Windows.Data.BindingMode.TwoWay;
            itemsSourceBindingM.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
            AppliedMaterialsCombobox.SetBinding(ItemsControl.ItemsSourceProperty, itemsSourceBindingM);

            // Every item is cast to CategoryInstance, so the bound list may hold only that type.
            // The first item whose Name matches wins. If none matches, the current selection is
            // left as it is.
            foreach (var item in CategoryCombobox.Items)
            {
                if (((CategoryInstance)item).Name == RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.WindowsData.SelectedCategoryName)
                {
                    CategoryCombobox.SelectedItem = item;
                    break;
                }
            }

            // Material modes are compared through ToString(). For example, a saved value of "By
            // Category" selects the item whose text is exactly "By Category", including case and
            // spacing.
            foreach (var item in AppliedMaterialsCombobox.Items)
            {
                if (item.ToString() == RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.WindowsData.AppliedMaterialName)
                {
                    AppliedMaterialsCombobox.SelectedItem = item;
                    break;
                }
            }

            // Visibility follows the saved mode name, not whether the loop above found a matching
            // item. A saved "By Manually" shows both colour boxes even if the combo box has no
            // such entry.
            if (RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.WindowsData.AppliedMaterialName == "By Manually")
            {
                gbSurfaceColor.Visibility = Visibility.Visible;
                gbLineColor.Visibility = Visibility.Visible;
            }
            else
            {
                gbSurfaceColor.Visibility = Visibility.Collapsed;
                gbLineColor.Visibility = Visibility.Collapsed;
            }

            IsDuplicateCheckBox.IsChecked = RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.WindowsData.IsDuplicateChecked;

            // The family picker is expected to be the first child of dpForFamily. The saved
            // SelectedFamilyInstance number is wrapped in an ElementId and handed to the picker to
            // select.
            var panel = (GroupedCmbForRevitFamilies.GroupedRevitCmb)dpForFamily.Children[0];
            panel.SetSelectedItem(new Autodesk.Revit.DB.ElementId(RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.WindowsData.SelectedFamilyInstance));
            ApplySystemFamilyCheckBox.IsChecked = RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.WindowsData.ApplySystemFamily;

            // Visibility is adjusted only when the restored checkbox is checked. When it is
            // unchecked, the checkbox keeps whatever visibility it already had.
            if (ApplySystemFamilyCheckBox.IsChecked == true)
            {
                if (CategoryCombobox.SelectedItem is CategoryInstance)
                {
                    // Якщо обрана категорія у списку, показуємо елементи
                    ApplySystemFamilyCheckBox.Visibility = Visibility.Visible;
                    ApplySystemFamilyTextBlock.Visibility = Visibility.Visible;
                }
                else
                {
                    // Приховуємо елементи, якщо не обрана категорія у списку
                    ApplySystemFamilyCheckBox.Visibility = Visibility.Collapsed;
                    ApplySystemFamilyTextBlock.Visibility = Visibility.Collapsed;
                }
            }

            // Only the first object's data is pushed to the view model, even when several objects
            // are edited together.
            if (_rhinoObjs != null)
            {
                var rninoObj = _rhinoObjs.FirstOrDefault();
                ((ExternalCivilDataViewModel)DataContext).SetMaterialData(rninoObj);
            }
        }

        /// <summary>
        /// Fills the controls from the objects' own stored settings. If there is one object, or all
        /// objects share one RevitCategory, the first object stands in for all of them. Mixed
        /// categories fall back to Generic Model with "By Category". Afterwards it counts which
        /// geometry kinds are valid and disables controls whose count is zero.
        /// </summary>
        public void SetInitialValues()
        {
            // Stays empty for any ImportMaterialAs value not handled by the switch. In that case
            // no material item matches below and the material selection is left unchanged.
            string importAppliedMaterial = string.Empty;

            // For example, three objects all with RevitCategory "Walls" give a Distinct count of
            // 1, so the first object's settings are shown for all three. "Walls" together with
            // "Floors" gives 2 and takes the mixed branch.
            if (_rhinoObjs.Count == 1 || _rhinoObjs.Select(x => x.RevitCategory).Distinct().Count() == 1)
            {
                var rninoObj = _rhinoObjs.FirstOrDefault();

                switch (rninoObj.ImportMaterialAs)
                {
                    case Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.ImportMaterialAs.By_Manually:
                        importAppliedMaterial = "By Manually";
                        break;
                    case Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.ImportMaterialAs.By_Rhino_Display_Color:
                        importAppliedMaterial = "By Rhino Display Color";
                        break;
                    case Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.ImportMaterialAs.By_Category:
                        importAppliedMaterial = "By Category";
                        break;
                }

                System.Windows.Data.Binding itemsSourceBindingC = new System.Windows.Data.Binding(nameof(ExternalCivilDataViewModel.CategoriesList));
                itemsSourceBindingC.Mode = System.Windows.Data.BindingMode.TwoWay;
                itemsSourceBindingC.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                CategoryCombobox.SetBinding(ItemsControl.ItemsSourceProperty, itemsSourceBindingC);

                System.Windows.Data.Binding itemsSourceBindingM = new System.Windows.Data.Binding("MaterialsComboboxItemSource");
                itemsSourceBindingM.Mode = System.Windows.Data.BindingMode.TwoWay;
                itemsSourceBindingM.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                AppliedMaterialsCombobox.SetBinding(ItemsControl.ItemsSourceProperty, itemsSourceBindingM);

                // Category mode selects the object's category by name and its material mode by the
                // text worked out above.
                if (rninoObj.ImportAsCategory)
                {
                    foreach (var item in CategoryCombobox.Items)
                    {
                        if (((CategoryInstance)item).Name == rninoObj.RevitCategory)
                        {
                            CategoryCombobox.SelectedItem = item;
                            break;
                        }
                    }

                    foreach (var item in AppliedMaterialsCombobox.Items)
                    {
                        if (item.ToString() == importAppliedMaterial)
                        {
                            AppliedMaterialsCombobox.SelectedItem = item;
                            break;
                        }
                    }
                }

                // In family mode the duplicate checkbox and family picker mirror the object. The
                // category and material boxes are then reset to Generic Model and "By Category",
                // which importAFamily_Checked disables while family mode is active.
                if (rninoObj.ImportAsFamily)
                {
                    if (rninoObj.IsDuplicate)
                        IsDuplicateCheckBox.IsChecked = true;
                    else
                        IsDuplicateCheckBox.IsChecked = false;

                    var panel = (GroupedCmbForRevitFamilies.GroupedRevitCmb)dpForFamily.Children[0];
                    panel.SetSelectedItem(new Autodesk.Revit.DB.ElementId(rninoObj.FamilyForReplace));

                    foreach (var item in CategoryCombobox.Items)
                    {
                        if (((CategoryInstance)item).ElementId == new Autodesk.Revit.DB.ElementId(Autodesk.Revit.DB.BuiltInCategory.OST_GenericModel))
                        {
                            CategoryCombobox.SelectedItem = item;
                            // Refreshing the items makes the combo box redraw its list after the
                            // programmatic selection.
                            CategoryCombobox.Items.Refresh();
                            break;
                        }
                    }
                    foreach (var item in AppliedMaterialsCombobox.Items)
                    {
                        if (item.ToString() == "By Category")
                        {
                            AppliedMaterialsCombobox.SelectedItem = item;
                            break;
                        }
                    }
                }

                // An object flagged neither way gets the same Generic Model and "By Category"
                // defaults as family mode.
                if (!rninoObj.ImportAsFamily && !rninoObj.ImportAsCategory)
                {
                    foreach (var item in CategoryCombobox.Items)
                    {
                        if (((CategoryInstance)item).ElementId == new Autodesk.Revit.DB.ElementId(Autodesk.Revit.DB.BuiltInCategory.OST_GenericModel))
                        {
                            CategoryCombobox.SelectedItem = item;
                            CategoryCombobox.Items.Refresh();
                            break;
                        }
                    }
                    foreach (var item in AppliedMaterialsCombobox.Items)
                    {
                        if (item.ToString() == "By Category")
                        {
                            AppliedMaterialsCombobox.SelectedItem = item;
                            break;
                        }
                    }
                }

                // Topography feasibility is checked only for the representative object, and only
                // when a category is selected and the object already has IsApplySystemFamimly. The
                // answer is cached on the object as CanCreateTopography. A stored yes or no is
                // reused, and TryCreateTopographyFromElement runs only when neither is stored.
                bool canCreateTopo = false;
                CategoryInstance categoryInstance = CategoryCombobox.SelectedItem as CategoryInstance;
                if (categoryInstance != null && rninoObj.IsApplySystemFamimly == true)
                {
                    // Only the object's first shape is tested. If that element is not found in the
                    // document, canCreateTopo stays false and nothing is cached.
                    var firstElement = _doc.GetElement(rninoObj.Shapes.FirstOrDefault());
                    if (firstElement != null)
                    {
                        if (rninoObj.CanCreateTopography == Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.CheckTopography.CanCreateTopography)
                        {
                            canCreateTopo = true;
                        }
                        else if (rninoObj.CanCreateTopography == Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.CheckTopography.CanNotCreateTopography)
                        {
                            canCreateTopo = false;
                        }
                        else
                        {
                            canCreateTopo = Utilities.TryCreateTopographyFromElement(firstElement);
                        }
                        if (canCreateTopo)
                            rninoObj.CanCreateTopography = Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.CheckTopography.CanCreateTopography;
                        else
                            rninoObj.CanCreateTopography = Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.CheckTopography.CanNotCreateTopography;
                    }
                    // When topography is possible the checkbox is shown and the stored type is
                    // selected by matching element names. TopoSolidTypeId must resolve to an
                    // element in _doc here, because its Name is read without a null check.
                    if (canCreateTopo)
                    {
                        ApplySystemFamilyCheckBox.Visibility = Visibility.Visible;
                        ApplySystemFamilyTextBlock.Visibility = Visibility.Visible;

                        if (rninoObj.IsApplySystemFamimly)
                        {
                            ApplySystemFamilyCheckBox.IsChecked = true;
                        }

                        if (rninoObj.TopoSolidTypeId != null)
                        {
                            var elem = _doc.GetElement(rninoObj.TopoSolidTypeId);
                            foreach (var item in TopoSolidTypeCombobox.Items)
                            {
                                if (((RevitTypeInstance)item).Name == elem.Name)
                                {
                                    TopoSolidTypeCombobox.SelectedItem = item;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without topography the material controls are shown and the type picker
                        // and system-family checkbox are hidden.
                        AppliedMaterialsCombobox.Visibility = Visibility.Visible;
                        TopoSolidTypeCombobox.Visibility = Visibility.Collapsed;
                        ApplySystemFamilyCheckBox.Visibility = Visibility.Collapsed;
                        ApplySystemFamilyTextBlock.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    AppliedMaterialsCombobox.Visibility = Visibility.Visible;
                    TopoSolidTypeCombobox.Visibility = Visibility.Collapsed;
                    ApplySystemFamilyCheckBox.Visibility = Visibility.Collapsed;
                    ApplySystemFamilyTextBlock.Visibility = Visibility.Collapsed;
                }

                // The checkbox is checked from the object's flag even when it was just collapsed
                // above, so the flag survives into the OK handler.
                if (rninoObj.IsApplySystemFamimly)
                    ApplySystemFamilyCheckBox.IsChecked = true;
                ((ExternalCivilDataViewModel)DataContext).SetMaterialData(rninoObj);
            }
            else
            {
                // In the mixed branch the items are matched by BuildInCategory rather than by
                // ElementId as in the uniform branch. Both target Generic Model.
                System.Windows.Data.Binding itemsSourceBindingC = new System.Windows.Data.Binding(nameof(ExternalCivilDataViewModel.CategoriesList));
                itemsSourceBindingC.Mode = System.Windows.Data.BindingMode.TwoWay;
                itemsSourceBindingC.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                CategoryCombobox.SetBinding(ItemsControl.ItemsSourceProperty, itemsSourceBindingC);

                System.Windows.Data.Binding itemsSourceBindingM = new System.Windows.Data.Binding("MaterialsComboboxItemSource");
                itemsSourceBindingM.Mode = System.Windows.Data.BindingMode.TwoWay;
                itemsSourceBindingM.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                AppliedMaterialsCombobox.SetBinding(ItemsControl.ItemsSourceProperty, itemsSourceBindingM);

                foreach (var item in CategoryCombobox.Items)
                {
                    if (((CategoryInstance)item).BuildInCategory == Autodesk.Revit.DB.BuiltInCategory.OST_GenericModel)
                    {
                        CategoryCombobox.SelectedItem = item;
                        break;
                    }
                }

                foreach (var item in AppliedMaterialsCombobox.Items)
                {
                    if (item.ToString() == "By Category")
                    {
                        AppliedMaterialsCombobox.SelectedItem = item;
                        break;
                    }
                }

                // Material data still comes from the first object, even though the objects
                // disagree on category.
                var rninoObj = _rhinoObjs.FirstOrDefault();
                ((ExternalCivilDataViewModel)DataContext).SetMaterialData(rninoObj);
            }

            // Each object counts once per capability, based on its first shape only. A missing
            // element counts toward nothing. For example, with one mesh valid only for materials
            // and one curve valid only for graphic styles, countMat and countGrStyle are 1 and
            // countFam is 0. Family creation is then disabled while the material box stays
            // enabled.
            var viewModel = (ExternalCivilDataViewModel)DataContext;

            int countMat = 0;
            int countFam = 0;
            int countGrStyle = 0;

            foreach (var item in _rhinoObjs)
            {
                var elemId = item.Shapes.FirstOrDefault();

                Autodesk.Revit.DB.Element element = _doc.GetElement(elemId);

                if (element != null && viewModel.IsValidGeometyForMaterial(element))
                {
                    countMat++;
                }
                if (element != null && viewModel.IsValidGeometryForFamily(element))
                {
                    countFam++;
                }
                if (element != null && viewModel.IsValidGeometryForGraphicStyle(element))
                {
                    countGrStyle++;
                }
            }

            // If any object is already a topo solid, the system-family checkbox is enabled and
            // shown, whatever the feasibility checks above decided.
            if (_rhinoObjs.Any(x => x.IsTopoSolid))
            {
                ApplySystemFamilyCheckBox.IsEnabled = true;
                ApplySystemFamilyCheckBox.Visibility = Visibility.Visible;
            }

            if (countMat == 0)
            {
                IsValidForMaterial = false;
            }
            if (countFam == 0)
            {
                IsValidForFamily = false;
            }
            if (countGrStyle == 0)
            {
                IsValidForGraphicStyle = false;
            }

            // The material mode box is disabled only when neither material nor graphic-style
            // replacement applies to any object.
            if (!IsValidForMaterial && !IsValidForGraphicStyle)
            {
                AppliedMaterialsCombobox.IsEnabled = false;
            }

            // Without any object valid for graphic styles, the line colour box is both disabled
            // and hidden. AppliedMaterialsCombobox_SelectionChanged checks the same flag before
            // showing it again.
            if (!IsValidForGraphicStyle)
            {
                gbLineColor.IsEnabled = false;
                gbLineColor.Visibility = Visibility.Collapsed;
            }

            if (!IsValidForFamily)
            {
                CreateNewFamilyButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Runs on every category change, including the programmatic selections made in
        /// SetInitialValues and SetSavedData. It has three layouts: the two system-type categories
        /// (raw value -2001079 and Floors), Topography, and all others. With any selection it then
        /// rebuilds the parameter panel for the chosen category.
        /// </summary>
        private void CategoryCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            gbSurfaceColor.IsEnabled = true;
            gbLineColor.IsEnabled = true;

            // Captured before the loop below, so it reflects whether any object already had a
            // system family when the category changed.
            bool elementsAreTopo = _rhinoObjs.Any(x => x.IsApplySystemFamimly);

            CategoryInstance categoryInstance = CategoryCombobox.SelectedItem as CategoryInstance;

            if (categoryInstance != null &&
               ((long)categoryInstance.BuildInCategory == -2001079L ||
                (long)categoryInstance.BuildInCategory == (long)Autodesk.Revit.DB.BuiltInCategory.OST_Floors
                ))
            {
                // The checkbox is unchecked first and then rechecked below only if topography is
                // possible and some object was already flagged.
                ApplySystemFamilyCheckBox.IsChecked = false;

                bool canCreateTopo = false;

                if ((long)categoryInstance.BuildInCategory == -2001079L)
                    topoSolodTextBlock.Text = "Use Floor Type";

                if ((long)categoryInstance.BuildInCategory == (long)Autodesk.Revit.DB.BuiltInCategory.OST_Floors)
                    topoSolodTextBlock.Text = "Use Toposolid Type";

                // Passed as true to CheckTriangle until the first object fails it, and as false on
                // every later call.
                bool flag = true;

                // Stops at the first object that can create topography, so one creatable object is
                // enough to enable the checkbox, and later objects are neither tested nor cached.
                // For example, with A failing CheckTriangle and B cached as CanCreateTopography,
                // the loop ends true. With A failing and B cached as CanNotCreateTopography, it
                // ends false.
                foreach (var rninoObj in _rhinoObjs)
                {
                    var firstEl = _doc.GetElement(rninoObj.Shapes.FirstOrDefault());
                    if (firstEl != null)
                    {
                        if (!GeometryChecker.CheckTriangle(firstEl, flag))
                        {
                            canCreateTopo = false;
                            flag = false;
                            this.Focus();
                        }
                        else
                        {
                            if (rninoObj.CanCreateTopography == Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.CheckTopography.CanCreateTopography)
                            {
                                canCreateTopo = true;
                            }
                            else if (rninoObj.CanCreateTopography == Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.CheckTopography.CanNotCreateTopography)
                            {
                                canCreateTopo = false;
                            }
                            else
                            {
                                canCreateTopo = Utilities.TryCreateTopographyFromElement(firstEl);
                            }
                            if (canCreateTopo)
                            {
                                rninoObj.CanCreateTopography = Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.CheckTopography.CanCreateTopography;
                                break;
                            }
                            else
                                rninoObj.CanCreateTopography = Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.CheckTopography.CanNotCreateTopography;
                        }
                    }
                }

                // The checkbox is rechecked only when topography is possible and some object
                // already had the flag. When topography is impossible it is forced off and
                // disabled, but it stays visible so the user sees why.
                if (canCreateTopo)
                {
                    ApplySystemFamilyCheckBox.IsEnabled = true;
                    if (elementsAreTopo)
                        ApplySystemFamilyCheckBox.IsChecked = true;
                    ApplySystemFamilyTextBlock.IsEnabled = true;
                }
                else
                {
                    ApplySystemFamilyCheckBox.IsChecked = false;
                    ApplySystemFamilyCheckBox.IsEnabled = false;
                    ApplySystemFamilyTextBlock.IsEnabled = false;
                }

                ApplySystemFamilyCheckBox.Visibility = Visibility.Visible;
                ApplySystemFamilyTextBlock.Visibility = Visibility.Visible;
            }
            else
            {
                // Topography hides the system-type controls and the line colour box and keeps only
                // the material controls. Other categories hide the same system-type controls but
                // leave the line colour box as it was.
                if (categoryInstance != null && (long)categoryInstance.BuildInCategory == (long)Autodesk.Revit.DB.BuiltInCategory.OST_Topography)
                {
                    topoSolodTextBlock.Visibility = Visibility.Collapsed;
                    TopoSolidTypeCombobox.Visibility = Visibility.Collapsed;
                    ApplySystemFamilyCheckBox.Visibility = Visibility.Collapsed;
                    ApplySystemFamilyTextBlock.Visibility = Visibility.Collapsed;
                    AppliedMaterialTextBlock.Visibility = Visibility.Visible;
                    AppliedMaterialsCombobox.Visibility = Visibility.Visible;

                    gbLineColor.Visibility = Visibility.Collapsed;
                }
                else
                {
                    topoSolodTextBlock.Visibility = Visibility.Collapsed;
                    TopoSolidTypeCombobox.Visibility = Visibility.Collapsed;
                    ApplySystemFamilyCheckBox.Visibility = Visibility.Collapsed;
                    ApplySystemFamilyTextBlock.Visibility = Visibility.Collapsed;
                    AppliedMaterialTextBlock.Visibility = Visibility.Visible;
                    AppliedMaterialsCombobox.Visibility = Visibility.Visible;
                }
            }

            // With no selection the panel keeps its previous parameters.
            if (categoryInstance != null)
            {
                SetParameters(categoryInstance.BuildInCategory);
                GenerateRevitParametersUI();
            }
        }

        /// <summary>
        /// Collects the document categories whose BuiltInCategory equals the selection and asks the
        /// view model for their parameters. In family mode the selected family's id is also passed,
        /// and no list is built when the picker reports -1. If the first object already carries
        /// RevitParameters, that list is used as is and the freshly built list is discarded,
        /// whatever category was selected.
        /// </summary>
        private void SetParameters(Autodesk.Revit.DB.BuiltInCategory selected)
        {
            var categories = _doc.Settings.Categories.Cast<Autodesk.Revit.DB.Category>().Where(x =>
            {
                return x.BuiltInCategory == selected;
            }).ToList();

            List<RevitParameterInstance> modelParameters = new List<RevitParameterInstance>();

            if (importAsFamily.IsChecked.GetValueOrDefault())
            {
                var panel = (GroupedCmbForRevitFamilies.GroupedRevitCmb)dpForFamily.Children[0];
                // A picker value of -1 means no family is chosen, which leaves modelParameters
                // empty.
                if (panel.GetSelectedItemId().Value != -1)
                {
                    long id = panel.GetSelectedItemId().Value;
                    modelParameters = ((ExternalCivilDataViewModel)DataContext).GetAllCategoryParameters(categories, new Autodesk.Revit.DB.ElementId(id));
                }
            }
            else
            {
                modelParameters = ((ExternalCivilDataViewModel)DataContext).GetAllCategoryParameters(categories, null);
            }

            // Reusing the object's own list means edits made in the panel go straight into that
            // object's stored parameters.
            if (_rhinoObjs.FirstOrDefault().RevitParameters != null)
            {
                _revitParameters = _rhinoObjs.FirstOrDefault().RevitParameters;
            }
            else
            {
                _revitParameters = modelParameters;

                // Prefills values from every shape of the first object, so later shapes overwrite
                // earlier ones. For example, if shape 1 has a comment "A" and shape 2 has "B", the
                // value becomes "B". If shape 2's comment is empty, "A" is kept. A string value is
                // preferred, otherwise a valid element id is stored as text.
                foreach (var id in _rhinoObjs.FirstOrDefault().Shapes)
                {
                    var element = _doc.GetElement(id);
                    if (element != null)
                    {
                        foreach (var parameter in _revitParameters)
                        {
                            var revitElParam = element.get_Parameter(parameter.Parameter);
                            if (revitElParam != null)
                            {
                                if (!string.IsNullOrEmpty(revitElParam.AsString()))
                                {
                                    parameter.Value = revitElParam.AsString();
                                }
                                else if (revitElParam.AsElementId() != null && revitElParam.AsElementId() != Autodesk.Revit.DB.ElementId.InvalidElementId)
                                {
                                    parameter.Value = revitElParam.AsElementId() + "";
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works in this order: read the category, build a checker, copy the panel into
        /// _revitParameters, run the validation dialogs, write settings onto each object, then
        /// commit the parent grid and close. Because the panel is copied before any early return,
        /// values typed into it are already stored even when the user cancels at a warning.
        /// </summary>
        private void Button_Ok_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A direct cast. With nothing selected, the first use of selectedCategory below
                // throws. The catch at the end absorbs it and the window still commits and closes.
                CategoryInstance selectedCategory = (CategoryInstance)CategoryCombobox.SelectedItem;

                CanCreateChecker canCreateChecker = new CanCreateChecker(_doc, _rhinoObjs);

                GetDataFromRevitparametersUI();

                // With several objects each mismatch warning offers a choice. Only the first
                // command link ("Cancel") returns and keeps the window open, and any other result
                // continues with the import.
                if (_rhinoObjs.Count > 1)
                {
                    if ((long)selectedCategory.BuildInCategory == (long)Autodesk.Revit.DB.BuiltInCategory.OST_Lines && !canCreateChecker.CanAllBeInLinesCategory())
                    {
                        var dialog = new Autodesk.Revit.UI.TaskDialog("Warning");
                        dialog.MainInstruction = "Some elements does not match a selected category.";
                        dialog.MainContent = "A selected category is Lines. But some elements can not be Lines.";
                        dialog.AddCommandLink(Autodesk.Revit.UI.TaskDialogCommandLinkId.CommandLink1, "Cancel");
                        dialog.AddCommandLink(Autodesk.Revit.UI.TaskDialogCommandLinkId.CommandLink2, "Continue anyway");
                        var dialogResult = dialog.Show();

                        if (dialogResult == Autodesk.Revit.UI.TaskDialogResult.CommandLink1)
                        {
                            this.Focus();
                            return;
                        }
                    }

                    // The Floors and -2001079 check runs only when the system-family checkbox is
                    // checked. The Topography check below runs regardless.
                    if (((long)selectedCategory.BuildInCategory == (long)Autodesk.Revit.DB.BuiltInCategory.OST_Floors
                        || (long)selectedCategory.BuildInCategory == -2001079L) && ApplySystemFamilyCheckBox.IsChecked == true)
                    {
                        bool flag = canCreateChecker.CanAllCreateFloorOrTopo();

                        if (!flag)
                        {
                            var dialog = new Autodesk.Revit.UI.TaskDialog("Warning");
                            dialog.MainInstruction = "Some elements does not match a selected category.";
                            dialog.MainContent = "Some elements does not match a selected category.";
                            dialog.AddCommandLink(Autodesk.Revit.UI.TaskDialogCommandLinkId.CommandLink1, "Cancel");
                            dialog.AddCommandLink(Autodesk.Revit.UI.TaskDialogCommandLinkId.CommandLink2, "Continue anyway");
                            var dialogResult = dialog.Show();

                            if (dialogResult == Autodesk.Revit.UI.TaskDialogResult.CommandLink1)
                            {
                                this.Focus();
                                return;
                            }
                        }
                    }

                    if ((long)selectedCategory.BuildInCategory == (long)Autodesk.Revit.DB.BuiltInCategory.OST_Topography && !canCreateChecker.CanAllCreateFloorOrTopo())
                    {
                        var dialog = new Autodesk.Revit.UI.TaskDialog("Warning");
                        dialog.MainInstruction = "Some elements does not match a selected category.";
                        dialog.MainContent = "Some elements does not match a selected category.";
                        dialog.AddCommandLink(Autodesk.Revit.UI.TaskDialogCommandLinkId.CommandLink1, "Cancel");
                        dialog.AddCommandLink(Autodesk.Revit.UI.TaskDialogCommandLinkId.CommandLink2, "Continue anyway");
                        var dialogResult = dialog.Show();

                        if (dialogResult == Autodesk.Revit.UI.TaskDialogResult.CommandLink1)
                        {
                            this.Focus();
                            return;
                        }
                    }
                }
                else
                {
                    // With a single object, a Lines mismatch is a hard stop with no option to
                    // continue.
                    if ((long)selectedCategory.BuildInCategory == (long)Autodesk.Revit.DB.BuiltInCategory.OST_Lines && !canCreateChecker.CanAllBeInLinesCategory())
                    {
                        var dialog = new Autodesk.Revit.UI.TaskDialog("Warning");
                        dialog.MainInstruction = "Curve can not be created from mesh.";
                        dialog.MainContent = "A selected category is Lines. An element does not match a selected category.";
                        dialog.Show();

                        this.Focus();
                        return;
                    }
                }

                // Every object receives the same choices. Per-object checks below can still push
                // an individual object back to Generic Model.
                foreach (RhinoObject rninoObj in _rhinoObjs)
                {
                    if (importAsCategoryRB.IsChecked == true)
                    {
                        if (ApplySystemFamilyCheckBox.IsChecked == true)
                        {
                            rninoObj.IsApplySystemFamimly = true;
                        }
                        else
                        {
                            rninoObj.IsApplySystemFamimly = false;
                        }

                        // IsChanged is set before the per-object Lines check, which may revert it.
                        // For example, for an object in "Walls" with Lines picked but geometry
                        // that cannot be a line, RevitCategory becomes Generic Model's name and
                        // IsChanged is cleared, even though the category did change.
                        if (CategoryCombobox.SelectedItem != null)
                        {
                            // Рухаю попереду на випадок виникнення помилки із списком
                            if (rninoObj.RevitCategory != selectedCategory.Name)
                                rninoObj.IsChanged = true;  // Категорія змінилась

                            rninoObj.RevitCategory = selectedCategory.Name;

                            if ((long)selectedCategory.BuildInCategory == (long)Autodesk.Revit.DB.BuiltInCategory.OST_Lines && !canCreateChecker.CanAllBeInLinesCategory(rninoObj))
                            {
                                var category = _doc.Settings.Categories[Autodesk.Revit.DB.BuiltInCategory.OST_GenericModel];
                                rninoObj.RevitCategory = category.Name;
                                rninoObj.IsChanged = false;
                            }

                            rninoObj.ImportAsFamily = false;
                            rninoObj.ImportAsCategory = true;

                            // Maps the combo box text back to ImportMaterialAs. Unknown text or no
                            // selection falls back to By_Category.
                            if (AppliedMaterialsCombobox.SelectedItem != null)
                            {
                                string singleMaterial = AppliedMaterialsCombobox.SelectedItem.ToString();
                                switch (singleMaterial)
                                {
                                    case "By Manually":
                                        rninoObj.ImportMaterialAs = Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.ImportMaterialAs.By_Manually;
                                        break;
                                    case "By Rhino Display Color":
                                        rninoObj.ImportMaterialAs = Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.ImportMaterialAs.By_Rhino_Display_Color;
                                        break;
                                    case "By Category":
                                        rninoObj.ImportMaterialAs = Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.ImportMaterialAs.By_Category;
                                        break;
                                    default:
                                        rninoObj.ImportMaterialAs = Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.ImportMaterialAs.By_Category;
                                        break;
                                }
                            }
                            else
                            {
                                rninoObj.ImportMaterialAs = Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.ImportMaterialAs.By_Category;
                            }

                            // For the two system-type categories with the checkbox checked,
                            // objects that pass the per-object test take the selected type and the
                            // topo flags. IsChanged is marked when the type id differs. Objects
                            // that fail fall back to Generic Model with both flags cleared. If no
                            // type is selected, a passing object keeps the flags set earlier in
                            // this loop.
                            if (((long)selectedCategory.BuildInCategory == -2001079L ||
                                (long)selectedCategory.BuildInCategory == (long)Autodesk.Revit.DB.BuiltInCategory.OST_Floors) && ApplySystemFamilyCheckBox.IsChecked == true)
                            {
                                if (canCreateChecker.CanAllCreateFloorOrTopo(rninoObj))
                                {
                                    if (TopoSolidTypeCombobox.SelectedItem != null)
                                    {
                                        rninoObj.IsTopoSolid = true;
                                        rninoObj.IsApplySystemFamimly = true;
                                        if (rninoObj.TopoSolidTypeId != ((RevitTypeInstance)TopoSolidTypeCombobox.SelectedItem).ElementId)
                                            rninoObj.IsChanged = true;  // Категорія змінилась
                                        rninoObj.TopoSolidTypeId = ((RevitTypeInstance)TopoSolidTypeCombobox.SelectedItem).ElementId;
                                    }
                                }
                                else
                                {
                                    if (((long)selectedCategory.BuildInCategory == -2001079L ||
                                        (long)selectedCategory.BuildInCategory == (long)Autodesk.Revit.DB.BuiltInCategory.OST_Floors) && ApplySystemFamilyCheckBox.IsChecked == true)
                                    {
                                        var category = _doc.Settings.Categories[Autodesk.Revit.DB.BuiltInCategory.OST_GenericModel];
                                        rninoObj.RevitCategory = category.Name;
                                        rninoObj.IsChanged = false;
                                        rninoObj.IsApplySystemFamimly = false;
                                        rninoObj.IsTopoSolid = false;
                                    }
                                }
                            }

                            // Any other category clears both system-type flags.
                            if ((long)selectedCategory.BuildInCategory != (long)Autodesk.Revit.DB.BuiltInCategory.OST_Floors && (long)selectedCategory.BuildInCategory != -2001079L) 
                            {
                                rninoObj.IsApplySystemFamimly = false;
                                rninoObj.IsTopoSolid = false;
                            }
                        }

                        // isApplytransForm is set only when the first shape is a FamilyInstance
                        // and IsSetVisible is true. It is never cleared here.
                        Autodesk.Revit.DB.Element el = null;
                        if (rninoObj.Shapes != null && rninoObj.Shapes.Count > 0)
                        {
                            el = _doc.GetElement(rninoObj.Shapes.FirstOrDefault());
                        }
                        if (el != null && el is Autodesk.Revit.DB.FamilyInstance && rninoObj.IsSetVisible == true)
                        {
                            rninoObj.isApplytransForm = true;
                        }
                    }

                    // Family mode resets the system-type flags and then, when a family is picked,
                    // stores its id and switches the object's mode. IsDuplicate is only ever set
                    // to true here, so unchecking the box leaves an earlier true in place. When
                    // nothing is picked (-1), the object's mode flags stay as they were.
                    if (importAsFamily.IsChecked == true)
                    {
                        rninoObj.IsApplySystemFamimly = false;
                        rninoObj.IsTopoSolid = false;
                        var panel = (GroupedCmbForRevitFamilies.GroupedRevitCmb)dpForFamily.Children[0];
                        if (panel.GetSelectedItemId().Value != -1)
                        {
                            rninoObj.IsApplySystemFamimly = true;
                            rninoObj.FamilyForReplace = panel.GetSelectedItemId().Value;
                            rninoObj.ImportAsFamily = true;
                            rninoObj.ImportAsCategory = false;

                            // A newly created family stays marked as new only while it is still
                            // the family selected in the picker.
                            if (rninoObj.IsNewFamily && rninoObj.NewFamilyId != null)
                            {
                                if (rninoObj.NewFamilyId.Value != panel.GetSelectedItemId().Value)
                                {
                                    rninoObj.IsNewFamily = false;
                                }
                            }

                            if (IsDuplicateCheckBox.IsChecked == true)
                            {
                                rninoObj.IsDuplicate = true;
                            }

                            // Рухаю попереду на випадок виникнення помилки із списком
                            if (rninoObj.RevitCategory != ((GroupedCmbForRevitFamilies.FamilyToPlace)panel.GetCmbFromControl().SelectedItem).SymbName)
                                rninoObj.IsChanged = true;  // Категорія змінилась

                            rninoObj.RevitCategory = ((GroupedCmbForRevitFamilies.FamilyToPlace)panel.GetCmbFromControl().SelectedItem).SymbName;
                        }
                    }

                    // Rows equal to the default material leave the object's flags untouched. For
                    // the other rows, each one overwrites the result of the previous, so with
                    // several edited rows the last one decides IsReplaceMaterial and Material.
                    if (dgRhinoRevitMaterials.IsEnabled)
                    {
                        foreach (var item in dgRhinoRevitMaterials.Items)
                        {
                            RhinoStyle rhinoStyleMat = (RhinoStyle)item;
                            // Якщо є змінений матеріал і він не є значенням За замовчуванням
                            if (rhinoStyleMat.RevitObjectName != ((ExternalCivilDataViewModel)DataContext).DefaultMaterial())
                            {
                                var material = ((ExternalCivilDataViewModel)DataContext).FindMaterialByName(rhinoStyleMat.RevitObjectName);
                                if (material != null)
                                {
                                    rninoObj.IsReplaceMaterial = true;
                                    rninoObj.Material = material;
                                }
                                else
                                {
                                    rninoObj.IsReplaceMaterial = false;
                                }
                            }
                        }
                    }

                    // Each row looks up a Lines subcategory by name, ignoring case, and takes its
                    // projection graphics style. Every row sets or clears the flag, so the last
                    // row decides. For example, a found style followed by an unknown name leaves
                    // IsReplaceGraphicsStyle false.
                    if (dgRhinoRevitLineStyles.IsEnabled)
                    {
                        foreach (var item in dgRhinoRevitLineStyles.Items)
                        {
                            RhinoStyle rhinoStyleMat = (RhinoStyle)item;

                            Autodesk.Revit.DB.GraphicsStyle graphicsStyle = null;
                            var cats = _doc.Settings.Categories;
                            var c = cats[Autodesk.Revit.DB.BuiltInCategory.OST_Lines];
                            Autodesk.Revit.DB.Category subCat = c.SubCategories.Cast<Autodesk.Revit.DB.Category>().FirstOrDefault(x =>
                            {
                                return x.Name.Equals(rhinoStyleMat.RevitObjectName, StringComparison.InvariantCultureIgnoreCase);
                            });

                            if (subCat != null)
                            {
                                graphicsStyle = subCat.GetGraphicsStyle(Autodesk.Revit.DB.GraphicsStyleType.Projection);
                            }

                            if (graphicsStyle != null)
                            {
                                rninoObj.IsReplaceGraphicsStyle = true;
                                rninoObj.GraphicsStyle = graphicsStyle;
                            }
                            else
                            {
                                rninoObj.IsReplaceGraphicsStyle = false;
                            }
                        }
                    }

                    // This also runs after the family branch. The true set there survives only
                    // when the category box shows Floors or -2001079, and SetInitialValues sets it
                    // to Generic Model in family mode.
                    if (CategoryCombobox.SelectedItem != null)
                    {
                        if ((long)selectedCategory.BuildInCategory != (long)Autodesk.Revit.DB.BuiltInCategory.OST_Floors
                         && (long)selectedCategory.BuildInCategory != -2001079L)
                        {
                            rninoObj.IsApplySystemFamimly = false;
                        }
                    }

                    // All objects share this one list instance, so a later edit through one
                    // object's RevitParameters shows up in the others.
                    rninoObj.RevitParameters = _revitParameters;
                }
            }
            catch (Exception exMess)
            {
                // The message is only read into a local. The remaining objects are left
                // unprocessed, but the grid commit and Close below still run.
                var mess = exMess.Message;
            }
            // Commits any row edit still open in the parent grid, then refreshes it so the rows
            // show the objects' new values.
            _datagrid.CommitEdit(DataGridEditingUnit.Row, true);
            _datagrid.Items.Refresh();
            this.Close();
        }

        /// <summary>
        /// Closes without running the OK writes. Changes already made directly on objects remain:
        /// IsReplaceMaterial set by the material selection handler, cached topography results, and
        /// the flag cleared when the system-family box is unchecked.
        /// </summary>
        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Opens the create-family window modally for the first object, sharing this window's
        /// DataContext and family picker panel. SetInitial is called after DataContext is assigned,
        /// and focus returns here when the child closes.
        /// </summary>
        private void Button_Create_Family_Click(object sender, RoutedEventArgs e)
        {
            var panel = (GroupedCmbForRevitFamilies.GroupedRevitCmb)dpForFamily.Children[0];
            CreateNewFamilyWindow createNewFamilyWindow = new CreateNewFamilyWindow(dpForFamily, panel, _rhinoObjs.FirstOrDefault(), _doc, this);
            createNewFamilyWindow.InitializeComponent();
            createNewFamilyWindow.DataContext = this.DataContext;
            createNewFamilyWindow.SetInitial();
            createNewFamilyWindow.ShowDialog();

            this.Focus();
        }

        /// <summary>
        /// Family mode disables the category-side controls. Family creation is allowed only for a
        /// single object whose geometry is valid for families. The picker is created on first use.
        /// Its SelectionChanged handler is removed before being added, so repeated checks never
        /// attach it twice. Parameters are then rebuilt from the picked family's category.
        /// </summary>
        private void importAFamily_Checked(object sender, RoutedEventArgs e)
        {
            CategoryCombobox.IsEnabled = false;
            AppliedMaterialsCombobox.IsEnabled = false;
            ApplySystemFamilyCheckBox.IsEnabled = false;
            TopoSolidTypeCombobox.IsEnabled = false;
            gbSurfaceColor.IsEnabled = false;
            gbLineColor.IsEnabled = false;

            if (_rhinoObjs.Count == 1 && IsValidForFamily)
            {
                CreateNewFamilyButton.IsEnabled = true;
            }
            else
            {
                CreateNewFamilyButton.IsEnabled = false;
            }

            dpForFamily.IsEnabled = true;

            if (dpForFamily.Children.Count == 0)
            {
                SetFamilyCombobox();
            }

            var panel = (GroupedCmbForRevitFamilies.GroupedRevitCmb)dpForFamily.Children[0];
            var combo = panel.GetCmbFromControl();
            combo.SelectionChanged -= UpdateParameters;
            combo.SelectionChanged += UpdateParameters;

            // If the picked id does not resolve to an element (for example -1), SetParameters is
            // skipped and the panel is rebuilt from the previous parameter list.
            long id = ((GroupedCmbForRevitFamilies.GroupedRevitCmb)dpForFamily.Children[0]).GetSelectedItemId().Value;
            var elem = _doc.GetElement(new Autodesk.Revit.DB.ElementId(id));
            if (elem != null)
            {
                SetParameters(elem.Category.BuiltInCategory);
            }
            GenerateRevitParametersUI();
        }

        /// <summary>
        /// Category mode re-enables the category controls, including the system-family checkbox,
        /// without repeating the topography feasibility check. It then rebuilds the parameters for
        /// the current category, if one is selected.
        /// </summary>
        private void importAsCategoryRB_Checked(object sender, RoutedEventArgs e)
        {
            CategoryCombobox.IsEnabled = true;
            AppliedMaterialsCombobox.IsEnabled = true;
            gbSurfaceColor.IsEnabled = true;
            gbLineColor.IsEnabled = true;
            ApplySystemFamilyCheckBox.IsEnabled = true;
            TopoSolidTypeCombobox.IsEnabled = true;

            CreateNewFamilyButton.IsEnabled = false;
            dpForFamily.IsEnabled = false;

            CategoryInstance selected = CategoryCombobox.SelectedItem as CategoryInstance;
            if (selected != null)
            {
                SetParameters(selected.BuildInCategory);
                GenerateRevitParametersUI();
            }
        }

        /// <summary>
        /// Rebuilds the parameter panel when a different family is picked, using the category of
        /// the picked element. If the element is not found, only the regeneration step runs.
        /// </summary>
        private void UpdateParameters(object sender, SelectionChangedEventArgs e)
        {
            long id = ((GroupedCmbForRevitFamilies.GroupedRevitCmb)dpForFamily.Children[0]).GetSelectedItemId().Value;
            var elem = _doc.GetElement(new Autodesk.Revit.DB.ElementId(id));
            if (elem != null)
            {
                SetParameters(elem.Category.BuiltInCategory);
            }
            GenerateRevitParametersUI();
        }


        /// <summary>
        /// "By Manually" shows the surface colour box for every category except Lines. It shows the
        /// line colour box only when graphic styles apply, and Topography overrides this to
        /// surface-only. For example, Topography with "By Manually" shows surface colour and hides
        /// line colour. The choice is also written at once onto every object's IsReplaceMaterial.
        /// </summary>
        private void AppliedMaterialsCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (AppliedMaterialsCombobox.SelectedItem != null)
            {
                string singleMaterial = AppliedMaterialsCombobox.SelectedItem.ToString();

                if (singleMaterial == "By Manually")
                {
                    CategoryInstance selected = CategoryCombobox.SelectedItem as CategoryInstance;
                    if (selected != null && (long)selected.BuildInCategory != (long)Autodesk.Revit.DB.BuiltInCategory.OST_Lines)
                    {
                        gbSurfaceColor.Visibility = Visibility.Visible;
                        gbSurfaceColor.IsEnabled = true;
                    }
                    else
                    {
                        gbSurfaceColor.Visibility = Visibility.Collapsed;
                        gbSurfaceColor.IsEnabled = false;
                    }

                    // Кнопка виборки стилю
                    if (!IsValidForGraphicStyle)
                    {
                        gbLineColor.IsEnabled = false;
                        gbLineColor.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        gbLineColor.Visibility = Visibility.Visible;
                        gbLineColor.IsEnabled = true;
                    }

                    if (selected != null && (long)selected.BuildInCategory == (long)Autodesk.Revit.DB.BuiltInCategory.OST_Topography)
                    {
                        gbSurfaceColor.Visibility = Visibility.Visible;
                        gbSurfaceColor.IsEnabled = true;
                        gbLineColor.Visibility = Visibility.Collapsed;
                        gbLineColor.IsEnabled = false;
                    }
                }
                else
                {
                    gbSurfaceColor.Visibility = Visibility.Collapsed;
                    gbLineColor.Visibility = Visibility.Collapsed;
                }

                foreach (RhinoObject rninoObj in _rhinoObjs)
                {
                    // Both display colour and manual modes mark the object for material
                    // replacement, and "By Category" clears the mark.
                    if (AppliedMaterialsCombobox.SelectedItem.ToString() == "By Rhino Display Color"
                        || AppliedMaterialsCombobox.SelectedItem.ToString() == "By Manually")
                    {
                        rninoObj.IsReplaceMaterial = true;
                    }
                    else
                    {
                        rninoObj.IsReplaceMaterial = false;
                    }
                }
            }
            else
            {
                gbSurfaceColor.Visibility = Visibility.Collapsed;
                gbLineColor.Visibility = Visibility.Collapsed;
            }
        }

        private void SelectMaterialButton_Click(object sender, RoutedEventArgs e)
        {
            ((ExternalCivilDataViewModel)DataContext).SelectMaterial(this);
        }

        /// <summary>
        /// Handles both states by reading IsChecked. The representative object is the first one
        /// already flagged for a system family, otherwise the first object. When checked, the
        /// material controls are swapped for the type picker, whose items are reloaded from the
        /// view model. When unchecked, only the representative's flag is cleared and the material
        /// layout returns.
        /// </summary>
        private void ApplySystemFamilyCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            RhinoObject rnino = _rhinoObjs.FirstOrDefault(x => x.IsApplySystemFamimly);

            if (rnino == null)
            {
                rnino = _rhinoObjs.FirstOrDefault();
            }

            if (CategoryCombobox.SelectedItem != null)
            {
                CategoryInstance selectedCategory = (CategoryInstance)CategoryCombobox.SelectedItem;

                if (ApplySystemFamilyCheckBox.IsChecked == true)
                {
                    topoSolodTextBlock.Visibility = Visibility.Visible;
                    TopoSolidTypeCombobox.Visibility = Visibility.Visible;
                    AppliedMaterialTextBlock.Visibility = Visibility.Collapsed;
                    AppliedMaterialsCombobox.Visibility = Visibility.Collapsed;
                    gbSurfaceColor.Visibility = Visibility.Collapsed;
                    gbLineColor.Visibility = Visibility.Collapsed;

                    gbSurfaceColor.IsEnabled = false;
                    gbLineColor.IsEnabled = false;

                    // UpdateTypes reloads the view model's type list for the chosen category, and
                    // the refresh and layout calls make the picker show the new items before one
                    // is selected.
                    if ((long)selectedCategory.BuildInCategory == -2001079L)
                    {
                        ((ExternalCivilDataViewModel)DataContext).UpdateTypes(selectedCategory.BuildInCategory);
                        TopoSolidTypeCombobox.Items.Refresh();
                        TopoSolidTypeCombobox.UpdateLayout();
                        topoSolodTextBlock.Text = "Use Floor Type";                        
                    }
                    else if ((long)selectedCategory.BuildInCategory == (long)Autodesk.Revit.DB.BuiltInCategory.OST_Floors)
                    {
                        ((ExternalCivilDataViewModel)DataContext).UpdateTypes(selectedCategory.BuildInCategory);
                        TopoSolidTypeCombobox.Items.Refresh();
                        TopoSolidTypeCombobox.UpdateLayout();
                        topoSolodTextBlock.Text = "Use Toposolid Type";
                    }

                    // TopoSolidTypeId must resolve in the document, because the element's Name is
                    // read without a null check. The type is matched by name, first match first.
                    if (rnino.IsApplySystemFamimly)
                    {
                        if (rnino.TopoSolidTypeId != null)
                        {
                            foreach (var item in TopoSolidTypeCombobox.Items)
                            {
                                var elem = _doc.GetElement(rnino.TopoSolidTypeId);
                                if (((RevitTypeInstance)item).Name == elem.Name)
                                {
                                    TopoSolidTypeCombobox.SelectedItem = item;
                                    break;
                                }
                            }
                        } 
                    }
                    else
                    {
                        // An unflagged object defaults to the first type, so the type list must
                        // not be empty here.
                        TopoSolidTypeCombobox.SelectedItem = TopoSolidTypeCombobox.Items[0];
                    }
                }
                else
                {
                    rnino.IsApplySystemFamimly = false; // Крок назад це потрібно зробити щоб працювало

                    topoSolodTextBlock.Visibility = Visibility.Collapsed;
                    TopoSolidTypeCombobox.Visibility = Visibility.Collapsed;
                    AppliedMaterialTextBlock.Visibility = Visibility.Visible;
                    AppliedMaterialsCombobox.Visibility = Visibility.Visible;

                    // The colour boxes return only for "By Manually". The null-conditional read
                    // treats a missing selection as any other mode.
                    if ((AppliedMaterialsCombobox.SelectedItem?.ToString() == "By Manually"))
                    {
                        gbSurfaceColor.Visibility = Visibility.Visible;
                        gbLineColor.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        gbSurfaceColor.Visibility = Visibility.Collapsed;
                        gbLineColor.Visibility = Visibility.Collapsed;
                    }

                    gbSurfaceColor.IsEnabled = true;
                    gbLineColor.IsEnabled = true;
                }
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Reopens the window state after a restart, flagged by the static IsRestart. If the
            // create-family window was open, it is reopened from the snapshot and IsRestart is
            // left set. Otherwise material data is pushed and IsRestart is cleared.
            if (ExternalCivilDataViewModel.IsRestart)
            {
                var rhinoObj = RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.WindowsData.RhinoObjects.FirstOrDefault();

                if (RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.WindowsData.IsNewFamilyWindowOpen)
                {
                    var panel = (GroupedCmbForRevitFamilies.GroupedRevitCmb)dpForFamily.Children[0];
                    CreateNewFamilyWindow createNewFamilyWindow = new CreateNewFamilyWindow(dpForFamily, panel, rhinoObj, _doc, this);
                    createNewFamilyWindow.InitializeComponent();
                    createNewFamilyWindow.DataContext = this.DataContext;
                    createNewFamilyWindow.SetSavedData();
                    createNewFamilyWindow.ShowDialog();

                    this.Focus();
                }
                else
                {
                    ((ExternalCivilDataViewModel)DataContext).SetMaterialData(rhinoObj);
                    ExternalCivilDataViewModel.IsRestart = false;
                }
            }
        }

        /// <summary>
        /// Checks a material name typed into the grid against the view model's list. On failure a
        /// dialog is shown and focus is returned to the grid. The focus call is queued with
        /// BeginInvoke so it runs after the current edit finishes. The edit itself is not
        /// cancelled.
        /// </summary>
        private void dgRhinoRevitMaterials_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (sender != null)
            {
                var textBox = e.EditingElement as TextBox;
                if (textBox != null)
                {
                    string currentMaterialName = textBox.Text;

                    if (currentMaterialName != null && !IsSelectedMaterialIsValid(currentMaterialName))
                    {
                        Autodesk.Revit.UI.TaskDialog.Show(Dictionary.titleEnvironment, Dictionary.taskDialogMaterialsContent);
                        Dispatcher.BeginInvoke(new Action(() => (sender as Control)?.Focus()));
                    }
                }
            }
        }

        private bool IsSelectedMaterialIsValid(string currentMaterialName)
        {
            // Перевірка матеріалів на правильність вводу (чи є такий матеріал в списку матеріалів ревіту)
            return ((ExternalCivilDataViewModel)DataContext).CheckIfMaterialIsValid(currentMaterialName);
        }

        /// <summary>
        /// Performs the same material-name check when a material text box loses focus, again
        /// restoring focus through the dispatcher so the change of focus already under way does not
        /// override it.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (sender != null)
            {
                if (sender is TextBox textBox)
                {
                    string currentMaterialName = textBox.Text;

                    if (currentMaterialName != null && !IsSelectedMaterialIsValid(currentMaterialName))
                    {
                        Autodesk.Revit.UI.TaskDialog.Show(Dictionary.titleEnvironment, Dictionary.taskDialogMaterialsContent);
                        Dispatcher.BeginInvoke(new Action(() => (sender as Control)?.Focus()));
                    }
                }
            }
        }

        /// <summary>
        /// The height is 560, plus 14 per group, plus 20 per parameter, capped at 730. For example,
        /// 2 groups and 3 parameters give 560 + 28 + 60 = 648. Five groups and six parameters give
        /// 750, which is capped to 730. Both lists must already be filled by SetParameters and
        /// GenerateRevitParametersUI.
        /// </summary>
        private void IsSetParametersCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (IsSetParametersCheckBox.IsChecked.GetValueOrDefault())
            {
                RevitParametersGroupBox.Visibility = Visibility.Visible;
                var height = 560 + _parameterGroups.Count * 14 + _revitParameters.Count * 20;
                if (height > 730)
                    this.Height = 730;
                else
                    this.Height = height;
                FixExpanderWidth();
            }
            else
            {
                RevitParametersGroupBox.Visibility = Visibility.Collapsed;
                this.Height = 560;
            }
        }

        /// <summary>
        /// Widens every expander from its generated 345 to 360 once the panel is visible. The
        /// foreach cast requires every child of the panel to be a GroupExpander.
        /// </summary>
        private void FixExpanderWidth()
        {
            foreach (GroupExpander cntrl in RevitParametersStackPanel.Children)
            {
                cntrl.Width = 360;
                cntrl.UpdateLayout();
            }
        }

        /// <summary>
        /// Rebuilds the panel from _revitParameters. The workset row is locked when the first
        /// object's file is shown ungrouped in the parent window. Each group becomes an expander
        /// holding a three-column grid: a read-only name, a value editor, and a 15-pixel border
        /// cell.
        /// </summary>
        private void GenerateRevitParametersUI()
        {
            RevitParametersStackPanel.Children.Clear();
                        
            RhinoStuffWindow rhinoStuffWindow = (RhinoStuffWindow)_parent;
            string currentPath = _rhinoObjs.FirstOrDefault().FilePath;

            bool isUngroup = false;
            // The file is found by matching its path text. The header is compared to the Ungroup
            // menu text, so a match means the file is currently ungrouped. If no file matches,
            // isUngroup stays false.
            foreach (RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.View.Controls.RhinoFileControl itm in rhinoStuffWindow.rhinoFilesListView.Items)
            {
                if (itm.rhinoFilePath.Text == currentPath)
                {
                    if (itm.GroupMenu.Header == RhinoImport.Translation.Dictionary.menuUngroup)
                    {
                        isUngroup = true;
                    }
                    else
                    {
                        isUngroup = false;
                    }

                    break;
                }
            }

            _parameterGroups = ((ExternalCivilDataViewModel)DataContext).ParameterGroups;

            // Returns only after the panel is cleared and the groups are assigned, so an empty
            // parameter list leaves an empty panel while still giving the height calculation its
            // groups.
            if (_revitParameters.Count == 0) return;

            foreach (var group in _parameterGroups)
            {

                // The header comes from the first parameter of the group, so every group in
                // ParameterGroups must contain at least one parameter, or parameter is null when
                // GroupName is read.
                var parameters = _revitParameters.Where(x => x.BuiltInGroup == group).ToList();

                GroupExpander groupExp = new GroupExpander();
                groupExp.Width = 345;
                var parameter = parameters.FirstOrDefault();
                groupExp.Header = parameter.GroupName;
                groupExp.FontSize = 11;

                Grid grid = new Grid();
                grid.HorizontalAlignment = HorizontalAlignment.Stretch;
                ColumnDefinition column1 = new ColumnDefinition();
                ColumnDefinition column2 = new ColumnDefinition();
                ColumnDefinition column3 = new ColumnDefinition() { Width = new GridLength(15) };
                grid.ColumnDefinitions.Add(column1);
                grid.ColumnDefinitions.Add(column2);
                grid.ColumnDefinitions.Add(column3);

                grid.Background = System.Windows.Media.Brushes.White;

                // The row index counts only parameters that are shown, so skipped parameters leave
                // no empty grid rows.
                int index = 0;

                foreach (var param in parameters)
                {
                    // Parameters with raw value -1001203 get no row. index is not advanced for
                    // them, so no gap appears.
                    if ((long)param.Parameter == -1001203)
                    {
                        continue;
                    }

                    // The dimensionsShouldMatch placeholder is cleared on the parameter object
                    // itself, so it is not shown as text and is not stored again.
                    if (param.Value == ExternalCivilDataViewModel.dimensionsShouldMatch)
                    {
                        param.Value = null;
                    }

                    grid.RowDefinitions.Add(new RowDefinition());

                    TextBox nameTextBox = new TextBox();
                    nameTextBox.Text = param.Name;
                    nameTextBox.IsReadOnly = true;
                    nameTextBox.Background = System.Windows.Media.Brushes.White;
                    nameTextBox.BorderBrush = System.Windows.Media.Brushes.Black;
                    // Every row draws top, left and right edges, and only the last adds a bottom
                    // edge, so adjacent rows share one line. For example, with three parameters,
                    // rows 0 and 1 get (1,1,1,0) and row 2 gets (1,1,1,1). The value and border
                    // cells follow the same rule without a left edge.
                    if (index == 0)
                    {
                        nameTextBox.BorderThickness = new Thickness(1, 1, 1, 0);
                    }
                    else if (index != parameters.Count - 1)
                    {
                        nameTextBox.BorderThickness = new Thickness(1, 1, 1, 0);
                    }
                    if (index == parameters.Count - 1)
                    {
                        nameTextBox.BorderThickness = new Thickness(1, 1, 1, 1);
                    }

                    nameTextBox.SetValue(Grid.ColumnProperty, 0);
                    nameTextBox.SetValue(Grid.RowProperty, index);
                    grid.Children.Add(nameTextBox);

                    // Додати ComboBox або TextBox в залежності від умов
                    ComboBox typesCombobox = new ComboBox();
                    typesCombobox.SetValue(Grid.ColumnProperty, 1);
                    typesCombobox.SetValue(Grid.RowProperty, index);
                    typesCombobox.BorderBrush = System.Windows.Media.Brushes.Black;
                    if (index == 0)
                    {
                        typesCombobox.BorderThickness = new Thickness(0, 1, 1, 0);
                    }
                    else if (index != parameters.Count - 1)
                    {
                        typesCombobox.BorderThickness = new Thickness(0, 1, 1, 0);
                    }
                    if (index == parameters.Count - 1)
                    {
                        typesCombobox.BorderThickness = new Thickness(0, 1, 1, 1);
                    }

                    typesCombobox.SelectedItem = null;

                    // The style comes from the window's SettingsResourceDictionary resource under
                    // the key "RevitComboboxes".
                    typesCombobox.Style = (Style)SettingsResourceDictionary["RevitComboboxes"];

                    if ((long)param.Parameter == (long)Autodesk.Revit.DB.BuiltInParameter.PHASE_CREATED ||
                        (long)param.Parameter == (long)Autodesk.Revit.DB.BuiltInParameter.PHASE_DEMOLISHED)
                    {
                        // The phase items are read from the group's first parameter, so all phase
                        // rows in one group list the same phases. A stored element id is then
                        // selected by matching element Ids.
                        typesCombobox.ItemsSource = parameter.PhaseItems;
                        typesCombobox.DisplayMemberPath = "Name";
                        BindRowPick(typesCombobox, param, nameof(RevitParameterInstance.SelectedPhase));

                        if (param.ElementId != null && param.ElementId != Autodesk.Revit.DB.ElementId.InvalidElementId)
                            SetParameterComboboxValue(typesCombobox, param.ElementId);
                        grid.Children.Add(typesCombobox);
                    }
                    else if ((long)param.Parameter == -1002053L) // ELEM_PARTITION_PARAM
                    {
                        // The stored id is narrowed to int to match worksets by IntegerValue.
                        // Without a stored id the document's active workset is preselected. When
                        // the file is ungrouped the row is shown but cannot be changed.
                        typesCombobox.ItemsSource = parameter.WorksetItems;
                        typesCombobox.DisplayMemberPath = "Name";
                        BindRowPick(typesCombobox, param, nameof(RevitParameterInstance.SelectedWorkset));

                        if (param.ElementId != null && param.ElementId != Autodesk.Revit.DB.ElementId.InvalidElementId)
                            SetParameterComboboxValue(typesCombobox, (int)param.ElementId.Value);
                        else
                        {
                            var pr = _doc.GetWorksetTable();
                            var ac = pr.GetActiveWorksetId();
                            SetParameterComboboxValue(typesCombobox, ac.IntegerValue);
                        }

                        if (isUngroup == true)
                        {
                            typesCombobox.IsEnabled = false;
                        }

                        grid.Children.Add(typesCombobox);
                    }
                    else if ((long)param.Parameter == (long)Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS)
                    {
                        // The comment box is editable. A stored value that is not in the list is
                        // still shown as the box text through SetParameterComboboxValue.
                        typesCombobox.ItemsSource = parameter.CommentItems;
                        typesCombobox.IsEditable = true;
                        BindRowPick(typesCombobox, param, nameof(RevitParameterInstance.SelectedComment));
                        if (!string.IsNullOrEmpty(param.Value) && param.Value != ExternalCivilDataViewModel.dimensionsShouldMatch)
                            SetParameterComboboxValue(typesCombobox, param.Value);
                        grid.Children.Add(typesCombobox);
                    }
                    else
                    {
                        // All other parameters get a free-text box prefilled with any non-empty
                        // stored value.
                        TextBox valueTextBox = new TextBox();
                        valueTextBox.IsReadOnly = false;
                        valueTextBox.Background = System.Windows.Media.Brushes.White;
                        valueTextBox.SetValue(Grid.ColumnProperty, 1);
                        valueTextBox.SetValue(Grid.RowProperty, index);
                        valueTextBox.BorderBrush = System.Windows.Media.Brushes.Black;
                        if (index == 0)
                        {
                            valueTextBox.BorderThickness = new Thickness(0, 1, 1, 0);
                        }
                        else if (index != parameters.Count - 1)
                        {
                            valueTextBox.BorderThickness = new Thickness(0, 1, 1, 0);
                        }
                        if (index == parameters.Count - 1)
                        {
                            valueTextBox.BorderThickness = new Thickness(0, 1, 1, 1);
                        }

                        if (!string.IsNullOrEmpty(param.Value))
                            valueTextBox.Text = param.Value;

                        grid.Children.Add(valueTextBox);
                    }

                    // The third column is a plain border cell. It is also the third grid child of
                    // each row, which GetDataFromRevitparametersUI relies on.
                    Border lineBorder = new Border();
                    lineBorder.SetValue(Grid.ColumnProperty, 2);
                    lineBorder.SetValue(Grid.RowProperty, index);
                    lineBorder.Background = System.Windows.Media.Brushes.White;
                    lineBorder.BorderBrush = System.Windows.Media.Brushes.Black;
                    if (index == 0)
                    {
                        lineBorder.BorderThickness = new Thickness(0, 1, 1, 0);
                    }
                    else if (index != parameters.Count - 1)
                    {
                        lineBorder.BorderThickness = new Thickness(0, 1, 1, 0);
                    }
                    if (index == parameters.Count - 1)
                    {
                        lineBorder.BorderThickness = new Thickness(0, 1, 1, 1);
                    }
                    grid.Children.Add(lineBorder);

                    index++;
                }

                groupExp.Content = grid;

                groupExp.UpdateLayout();
                RevitParametersStackPanel.Children.Add(groupExp);
            }
        }

        /// <summary>
        /// Binds a row's phase, workset or comment box to the row's own pick (two-way), before the
        /// stored value is selected in it.
        /// </summary>
        private void BindRowPick(ComboBox combobox, RevitParameterInstance param, string pickName)
        {
            // The binding's Source is the parameter object itself, so the pick does not depend on
            // the window's DataContext.
            System.Windows.Data.Binding pickBinding = new System.Windows.Data.Binding(pickName);
            pickBinding.Source = param;
            pickBinding.Mode = System.Windows.Data.BindingMode.TwoWay;
            combobox.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, pickBinding);
        }

        /// <summary>
        /// Reads the panel back by position. Each row added exactly three grid children in the
        /// order name, value editor, border, so i % 3 == 0 is the name. For example, row 2 holds
        /// children 6, 7 and 8. Values are matched to parameters by display name, first match.
        /// Empty values are never written, so clearing a text box keeps the old stored value.
        /// </summary>
        private void GetDataFromRevitparametersUI()
        {
            foreach (GroupExpander grp in RevitParametersStackPanel.Children)
            {
                var grid = (Grid)grp.Content;
                int i = 0;
                string paramName = string.Empty;
                string value = string.Empty;
                foreach (var cm in grid.Children)
                {
                    if (i % 3 == 0)
                    {
                        var nameComb = (TextBox)cm;                        
                        paramName = nameComb.Text;
                    }
                    else
                    {
                        // The border cell is neither a TextBox nor a ComboBox, so its value stays
                        // empty and nothing is written for it.
                        value = string.Empty;
                        var valBox = cm as TextBox;

                        if (valBox != null)
                        {
                            value = valBox.Text;
                        }
                        else
                        {
                            var valComb = cm as ComboBox;
                            if (valComb != null)
                            {
                                object selComb = valComb.SelectedItem;

                                // A string pick is a comment. An Element pick, such as a phase, is
                                // stored as its Id's number. A Workset is stored as its integer
                                // id. With no pick, an editable box's typed text is used.
                                if (selComb is string st)
                                {
                                    value = selComb.ToString();
                                }
                                else if (selComb is Autodesk.Revit.DB.Element el)
                                {
                                    value = el.Id.Value.ToString();
                                }
                                else if (selComb is Autodesk.Revit.DB.Workset workset)
                                {
                                    value = workset.Id.IntegerValue.ToString();
                                }
                                else if (selComb == null && !string.IsNullOrEmpty(valComb.Text))
                                {
                                    value = valComb.Text;
                                }
                            }
                        }

                        if (!string.IsNullOrEmpty(value))
                        {
                            // parameterChange is null if no parameter has this display name, so
                            // names in the panel must come from _revitParameters, as
                            // GenerateRevitParametersUI builds them.
                            var parameterChange = _revitParameters.Where(x => x.Name == paramName).FirstOrDefault();
                            parameterChange.Value = value;
                        }
                    }
                    i++;
                }
            }
        }
        
        /// <summary>
        /// Selects a combo box item according to the value's runtime type. An ElementId matches
        /// Elements by Id, an int matches Worksets by IntegerValue, and a string matches items
        /// exactly. The ElementId and string loops cast every item, so the items must all be of
        /// that type. Values of any other type select nothing.
        /// </summary>
        private void SetParameterComboboxValue(ComboBox combobox, object value)
        {
            if (value is Autodesk.Revit.DB.ElementId elemId)
            {
                foreach (Autodesk.Revit.DB.Element item in combobox.Items)
                {
                    if (item.Id == elemId)
                    {
                        combobox.SelectedItem = item;
                        break;
                    }
                }
            }
            else if (value is int idInt)
            {
                // Items that are not Worksets are skipped rather than cast, so a mixed list is
                // allowed in this branch.
                foreach (var item in combobox.Items)
                {
                    if (item is Autodesk.Revit.DB.Workset workset)
                    {
                        if (workset.Id.IntegerValue == idInt)
                        {
                            combobox.SelectedItem = item;
                            break;
                        }
                    }
                }
            }
            else if (value is string str)
            {
                foreach (string item in combobox.Items)
                {
                    if (item == value.ToString())
                    {
                        combobox.SelectedItem = item;
                        break;
                    }
                }

                // Якщо комбобокс є редагованим і не знайдено значення у списку,
                // встановлюємо значення тексту для комбобокса
                if (combobox.IsEditable && combobox.SelectedItem == null)
                {
                    combobox.Text = value.ToString();
                }
            }
        }
    }
}
