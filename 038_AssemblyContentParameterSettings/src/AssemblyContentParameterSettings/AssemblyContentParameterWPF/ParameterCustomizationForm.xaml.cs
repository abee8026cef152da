/*
 * Window that lets the user pick one parameter from the uploader's AllParameters list. The list is
 * shown through a ListCollectionView whose filter follows the custom-parameters check box and the
 * family combo box. With the box unchecked, only General parameters show; with it checked, the
 * combo box index picks all, type or instance parameters. Checking the box or pressing Update can
 * run the uploader's UpdateJob, after which the view is rebuilt over the refreshed list and the
 * filter is reapplied. Saving puts the selected item in Tag before closing, and closing detaches
 * the view from its source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using AssemblyContentParameterSettings.Common;
using AssemblyContentParameterSettings.ParametersBL;
using Autodesk.Revit.DB;

namespace AssemblyContentParameterSettings.AssemblyContentParameterWPF
{
    /// <summary>
    /// This is the main GUI
    /// </summary>
    public partial class ParameterCustomizationForm : Window
    {
        //fields
        private ListCollectionView? _collection = null;
        /// <summary>
        /// Options for the family combo box, built by DefaultOptions.CreateDefaultOptions; the one
        /// whose RBvalue is null is selected at start.
        /// </summary>
        private List<SettingItem> _radioButtonItems = null;
        private Autodesk.Revit.DB.Document _doc = null;
        private AssemblyContentParameterSettings.ParametersBL.ParametersUploader _parametersUploader = null;
        /// <summary>
        /// Set only during construction; CB_USE_CUSTOM_PARAMS_Checked skips its update prompt while
        /// it is true.
        /// </summary>
        private bool _settingUI = false;
        /// <summary>
        /// Public constructor for view
        /// </summary>
        public ParameterCustomizationForm(Autodesk.Revit.DB.Document doc, ParametersUploader parametersUploader)
        {
            InitializeComponent();

            var assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
            this.Icon = (System.Windows.Media.ImageSource)MultiLan.ResourceConfigurator.Icon;

            this._doc = doc;
            this._parametersUploader = parametersUploader;

            // The view wraps the uploader's AllParameters list; filters set later hide items
            // without changing that list.
            this._collection = new ListCollectionView(_parametersUploader.AllParameters);

            this._radioButtonItems = DefaultOptions.CreateDefaultOptions();
            this.FamilyComboBox.ItemsSource = _radioButtonItems;
            // First throws if no option has a null RBvalue, so CreateDefaultOptions must supply
            // one.
            this.FamilyComboBox.SelectedItem = this._radioButtonItems.Where(pp => pp.RBvalue == null).First();
            // The flag brackets the IsChecked assignment: if that raises Checked, the handler
            // enables Update and filters but does not prompt.
            _settingUI = true;
            this.CustomParametersCheckBox.IsChecked = parametersUploader.IsCustomParametersEnabled;
            _settingUI = false;
            this.ParametersComboBox.ItemsSource = _collection;
        }

        /// <summary>
        /// Enables custom parameters: offers to update missing data and applies the selected filter
        /// </summary>
        private void CB_USE_CUSTOM_PARAMS_Checked(object sender, RoutedEventArgs e)
        {
            UpdateButton.IsEnabled = true;


            // The prompt appears only for a user action, and only when the document holds no
            // stored JSON string for family parameters.
            if (!_settingUI && StorageUtils.GetCurrentJSONstringForFamilyParameters(_doc) == null)
            {
                var candidateForUpdateDialog = System.Windows.MessageBox.Show(
                    Localizer.Translate("CheckForUpdatesPrompt"),
                    Localizer.Translate("Проверка"),
                    MessageBoxButton.YesNo);
                if (candidateForUpdateDialog == MessageBoxResult.Yes)
                {
                    // UpdateJob refreshes the uploader's data; the old view is then replaced
                    // rather than reused.
                    _parametersUploader.UpdateJob();
                    // Going through an empty list makes the combo box let go of the old view
                    // before the rebuilt one is bound.
                    ParametersComboBox.ItemsSource = new List<string>();
                    _collection = new ListCollectionView(_parametersUploader.AllParameters);
                    ParametersComboBox.ItemsSource = _collection;
                }
            }

            // A new view has no filter, so the switch below reapplies one; with an empty
            // collection none is set.
            if (!(_collection == null))
            {
                if (_collection.Count > 0)
                {
                    //General
                    switch (FamilyComboBox.SelectedIndex)
                    {
                        // Index 0 shows all, 1 types, 2 instances; any other index, such as -1
                        // with nothing selected, leaves the current filter as it is.
                        case 0:
                            //All
                            FilterAll();
                            break;
                        case 1:
                            //Type
                            FilterTypes();
                            break;
                        case 2:
                            //Instance
                            FilterInstances();
                            break;
                        default:
                            return;
                    }
                }
            }
        }
        
        /// <summary>
        /// Disables custom parameters and returns to the general parameters
        /// </summary>
        private void CB_USE_CUSTOM_PARAMS_UnChecked(object sender, RoutedEventArgs e)
        {
            UpdateButton.IsEnabled = false;
            // Unchecking always returns to General parameters, and the family choice is reset to
            // index 1.
            FilterGeneral();
            // If this raises CB_V_SelectionChanged, that handler does nothing because the box is
            // now unchecked, so the general filter stays.
            FamilyComboBox.SelectedIndex = 1;
        }
        /// <summary>
        /// This method forces the filtering of the Grid view depending on the drop down.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CB_V_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Refilters only while custom parameters are on; with the box unchecked, the general
            // filter set elsewhere must not be replaced.
            if (!(_collection == null))
            {
                if (_collection.Count > 0)
                {
                    //General checkbox check
                    if (CustomParametersCheckBox.IsChecked.Value)
                    {
                        // Same index mapping as in the Checked handler: 0 all, 1 types, 2
                        // instances.
                        switch (FamilyComboBox.SelectedIndex)
                        {
                            case 0:
                                //All
                                FilterAll();
                                break;
                            case 1:
                                //Type
                                FilterTypes();
                                break;
                            case 2:
                                //Instance
                                FilterInstances();
                                break;
                            default:
                                return;
                        }
                    }
                }
            }
        }

        private void BT_CancelAndClose_Downlaod_Clicked(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// The chosen parameter leaves the window through Tag; with no selection, Tag is left as it
        /// was and the window still closes.
        /// </summary>
        private void BT_Save_And_Close_Clicked(object sender, RoutedEventArgs e)
        {
            if (!(ParametersComboBox.SelectedItem == null))
            {
                this.Tag = ParametersComboBox.SelectedItem;
            }
            this.Close();
        }
        /// <summary>
        /// Отфильтровать параметры, оставив только параметры общего вида `GlobalType.General`
        /// </summary>
        private void FilterGeneral()
        {
            this._collection.Filter = new Predicate<object>(IsGeneralFamily);
        }
        /// <summary>
        /// Показать все параметры без фильтрации
        /// </summary>
        private void FilterAll()
        {
            this._collection.Filter = new Predicate<object>(IsAllGood);
        }
        /// <summary>
        /// Отфильтровать параметры типа, по тем параметрам, которые являются параметрами экземпляра `IntanceParameter`
        /// </summary>
        private void FilterInstances()
        {
            this._collection.Filter = new Predicate<object>(IsInstanceFamily);
        }
        /// <summary>
        /// Keeps type parameters, plus those whose instance flag is null, via IsTypeFamily.
        /// </summary>
        private void FilterTypes()
        {
            this._collection.Filter = new Predicate<object>(IsTypeFamily);
        }
        /// <summary>
        /// Прдикат для фильтрации параметров общего вида
        /// </summary>
        /// <param name="familyObject"></param>
        /// <returns></returns>
        public bool IsGeneralFamily(object familyObject)
        {
            // Every item in the view must be a FamlParameter, since each predicate reads it
            // through an as-cast.
            var fmobj = familyObject as FamlParameter;
            var isGeneral = fmobj.GlobalType == GlobalType.General;
            return isGeneral;
        }
        /// <summary>
        /// Предикат для фильтрации параметров экземпляра
        /// </summary>
        /// <param name="familyObject"></param>
        /// <returns></returns>
        public bool IsInstanceFamily(object familyObject)
        {
            var fmobj = familyObject as FamlParameter;
            // A null IsIntanceParameterForFamily counts as both kinds: null passes here and in
            // IsTypeFamily, while true passes only here.
            return fmobj.IsIntanceParameterForFamily == null || fmobj.IsIntanceParameterForFamily == true;
        }

        /// <summary>
        /// Предикат для фильтрации параметров типов
        /// </summary>
        /// <param name="familyObject"></param>
        /// <returns></returns>
        public bool IsTypeFamily(object familyObject)
        {
            var fmobj = familyObject as FamlParameter;
            // Mirror of IsInstanceFamily: false or null pass, so a parameter with null appears
            // under both types and instances.
            return fmobj.IsIntanceParameterForFamily == null || fmobj.IsIntanceParameterForFamily == false;
        }

        /// <summary>
        /// Предикат для фильтрации какой либо опей для семейства
        /// </summary>
        /// <param name="familyObject"></param>
        /// <returns></returns>
        public bool IsAllGood(object familyObject)
        {
            // Accepts every item; it is used as a filter instead of clearing Filter.
            return true;
        }
        /// <summary>
        /// The method executed when the window loads.
        /// </summary>
        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            // Only an explicit false sets the general filter; if IsChecked is null, the view stays
            // unfiltered.
            if (CustomParametersCheckBox.IsChecked == false)
            {
                FilterGeneral();
            }

            // The Update button is enabled whenever stored family parameter data exists, whether
            // or not the box is checked.
            if (StorageUtils.GetCurrentJSONstringForFamilyParameters(_doc) != null)
            {
                UpdateButton.IsEnabled = true;
            }
        }
        /// <summary>
        /// The method executed when the window is closed
        /// </summary>
        private void this_Closed(object sender, EventArgs e)
        {
            // Detaching stops the view from tracking AllParameters; afterwards _collection is
            // null, so the filter methods cannot run on this window again.
            this._collection.DetachFromSourceCollection();
            this._collection = null;
            this.ParametersComboBox.ItemsSource = null;
        }

        private void BT_UPDATE_PARAMETERS_Clicked(object sender, RoutedEventArgs e)
        {
            // Runs the same refresh as the Yes path of the Checked handler, without a prompt.
            this._parametersUploader.UpdateJob();
            ParametersComboBox.ItemsSource = new List<string>();
            _collection = new ListCollectionView(_parametersUploader.AllParameters);
            ParametersComboBox.ItemsSource = _collection;

            // A false or null box keeps the general filter and skips the family choice.
            if (CustomParametersCheckBox.IsChecked != true)
            {
                FilterGeneral();
                return;
            }

            if (!(_collection == null))
            {
                if (_collection.Count > 0)
                {
                    //General
                    switch (FamilyComboBox.SelectedIndex)
                    {
                        case 0:
                            //All
                            FilterAll();
                            break;
                        case 1:
                            //Type
                            FilterTypes();
                            break;
                        case 2:
                            //Instance
                            FilterInstances();
                            break;
                        default:
                            return;
                    }
                }
            }
        }


    }
}
