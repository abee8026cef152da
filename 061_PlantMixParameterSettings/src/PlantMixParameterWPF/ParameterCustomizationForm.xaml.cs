/*
 * Dialog where the user picks one parameter entry from a combo box bound to a ListCollectionView
 * over the uploader's AllParameters, and the pick goes back to the caller through Tag. The
 * custom-parameters check box switches the view's filter between General-only entries and every
 * entry. The custom-parameter JSON stored in the document decides whether the apply button is
 * enabled, or whether the user is offered an update. Updating calls UpdateJob and rebuilds the
 * view over AllParameters as it stands afterwards. Closing detaches the view from its source.
 */
using Autodesk.Revit.DB;
using PlantMixParameterSettings.Common;
using PlantMixParameterSettings.ParametersBL;
using MultiLan;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace PlantMixParameterSettings.PlantMixParameterWPF
{
    /// <summary>
    /// Interaction logic for ParameterCustomizationForm.xaml
    /// </summary>
    public partial class ParameterCustomizationForm : Window
    {
        /// <summary>
        /// View over AllParameters that the combo box shows and both filters act on; it is replaced
        /// after each update and set to null when the window closes.
        /// </summary>
        private ListCollectionView _allParametersListCollectionView = null;
        private List<ColumnEntry> _comboBoxListSource = null;
        private Document _DOCUMENT = null;
        private ParametersUploader _parametersUploader = null;
        /// <summary>
        /// True only while the constructor sets IsChecked, so OnCbCustomParametersSelected can skip
        /// its update prompt for that programmatic change.
        /// </summary>
        private bool _bLoaded = false;
        public ParameterCustomizationForm(Document doc, ParametersUploader parametersUploader)
        {
            InitializeComponent();
            string executeAssembly = Assembly.GetExecutingAssembly().GetName().Name;
            this.Icon = ResourceConfigurator.Icon;
            this._DOCUMENT = doc;
            this._parametersUploader = parametersUploader;
            this._allParametersListCollectionView = new ListCollectionView(this._parametersUploader.AllParameters);
            this._bLoaded = true;
            this.customParametersCheckBox.IsChecked = parametersUploader.IsCustomParametersEnabled;
            this._bLoaded = false;
            this.familyComboBox.ItemsSource = this._allParametersListCollectionView;
        }



        private void OnCbCustomParametersChecked(object sender, RoutedEventArgs e)
        {
            // An unchecked box limits the view to General entries. In either case, apply is then
            // enabled if the document already stores custom parameters; otherwise its state is
            // left as it was.
            if (!this.customParametersCheckBox.IsChecked.Value)
            {
                RemoveCustomParametersFilter();
            }

            var jsonName = StorageUtils.GetFromDocument(this._DOCUMENT, CacheManager.ProjectCustomParameters);
            if (!string.IsNullOrEmpty(jsonName)) // jobs with parameters
            {
                this.applyButton.IsEnabled = true;
            }
        }

        private void OnCbCustomParametersSelected(object sender, RoutedEventArgs e)
        {
            this.applyButton.IsEnabled = true;
            // Skipped during construction. Otherwise, if the document stores no custom parameters,
            // the user may choose to run UpdateJob, and the combo box is rebound to a fresh view.
            if (!this._bLoaded)
            {
                var jsonName = StorageUtils.GetFromDocument(this._DOCUMENT, CacheManager.ProjectCustomParameters);
                if (string.IsNullOrEmpty(jsonName))
                {
                    var resultUpdateParameters = MessageBox.Show(Localizer.GetLocalizedText("You_not_have_parameters_do_you_want_to_update_parameters"),
                        Localizer.GetLocalizedText("parameter_customization_update_parameters"),
                        MessageBoxButton.YesNo);
                    bool bResultUpdateParameters = resultUpdateParameters == MessageBoxResult.Yes;
                    if (bResultUpdateParameters)
                    {
                        _parametersUploader.UpdateJob();
                        // Binding an empty list first releases the combo box from the old view
                        // before the new one is assigned.
                        familyComboBox.ItemsSource = new List<string>();
                        _allParametersListCollectionView = new ListCollectionView(this._parametersUploader.AllParameters);
                        familyComboBox.ItemsSource = _allParametersListCollectionView;
                    }
                }

            }

            // A non-empty view gets the accept-all filter, replacing any General-only filter.
            if (this._allParametersListCollectionView != null)
            {
                if (this._allParametersListCollectionView.Count > 0)
                {
                    AddCustomParametersFilter();
                }
            }
        }
        private void OnCbCustomParametersUnchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking disables apply and returns the view to General-only entries.
            this.applyButton.IsEnabled = false;
            RemoveCustomParametersFilter();
        }


        private void OnbtOkClick(object sender, RoutedEventArgs e)
        {


            // Tag carries the chosen entry to the caller; with nothing selected, Tag keeps its
            // previous value.
            if (this.familyComboBox.SelectedItem != null)
            {
                this.Tag = this.familyComboBox.SelectedItem;
            }

            this.Close();

        }

        private void OnbtCancelClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }



        /// <summary>
        /// Method to add "filter" to the collection view that display in combobox
        /// </summary>
        private void RemoveCustomParametersFilter()
        {
            // Keeps only General entries: an entry whose GlobalType is General stays listed, and
            // any other is hidden.
            this._allParametersListCollectionView.Filter =
                new Predicate<object>(IsGeneralFamily); // To specify a filter we use a Predicate
        }

        /// <summary>
        /// Method to remove "filter" to the collection view that display in combobox
        /// </summary>
        private void AddCustomParametersFilter()
        {
            this._allParametersListCollectionView.Filter = new Predicate<object>(IsAllGood);
        }

        /// <summary>
        /// Filter for collection view
        /// </summary>
        /// <param name="familyObject"></param>
        /// <returns></returns>
        public bool IsGeneralFamily(object familyObject)
        {
            FamlParameter Target_Status = familyObject as FamlParameter;
            bool bRes = Target_Status.GlobalType == GlobalType.General; // it is general only
            return bRes;
        }

        /// <summary>
        /// Filter that accepts every family
        /// </summary>
        /// <param name="familyObject"></param>
        /// <returns></returns>
        public bool IsAllGood(object familyObject)
        {
            return true;
        }
        private void OnWindowClosed(object sender, EventArgs e)
        {
            // Stops the view from listening to AllParameters and clears the combo box binding.
            this._allParametersListCollectionView.DetachFromSourceCollection();
            this._allParametersListCollectionView = null;
            this.familyComboBox.ItemsSource = null;
        }

        private void OnbtUpdateParametersClick(object sender, RoutedEventArgs e)
        {
            _parametersUploader.UpdateJob();
            //we refresh the items source
            familyComboBox.ItemsSource = new List<string>();
            _allParametersListCollectionView = new ListCollectionView(this._parametersUploader.AllParameters);
            familyComboBox.ItemsSource = _allParametersListCollectionView;
            if (_allParametersListCollectionView != null)
            {
                if (_allParametersListCollectionView.Count > 0)
                {
                    AddCustomParametersFilter();
                }
            }
        }
    }
}
