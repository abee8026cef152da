/*
 * A dialog that lets the user pick one parameter from the uploader's AllParameters, shown through
 * a filterable ListCollectionView bound to the combo box. The auto-load checkbox switches the
 * view's filter between General-type parameters only and all parameters, and it enables or
 * disables the Update button. Updating, by button or after a confirmation prompt when the document
 * has no stored setting, re-runs the uploader's UpdateJob and rebuilds the view. OK leaves the
 * selection in Tag for the caller to read after the window closes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using Autodesk.Revit.DB;
using MultiLan;
using PlantMixParameterSettings.ParametersBL;

namespace PlantMixParameterSettings.PlantMixParameterWPF
{
    public partial class ParameterCustomizationForm : Window
    {
        private ListCollectionView _parametersView = null;
        private Document _doc = null;
        private ParametersUploader _parametersUploader = null;
        /// <summary>
        /// Setting IsChecked in the constructor raises Checked, and this flag keeps that handler
        /// from showing its confirmation prompt.
        /// </summary>
        private bool _isInitializing = false;

        public ParameterCustomizationForm(Document doc, ParametersUploader parametersUploader)
        {
            InitializeComponent();
            Icon = ResourceConfigurator.Icon;
            _doc = doc;
            _parametersUploader = parametersUploader;
            // The view must exist before IsChecked is set, because the Checked handler reads
            // _parametersView.
            _parametersView = new ListCollectionView(_parametersUploader.AllParameters);
            _isInitializing = true;
            chbAutoLoad.IsChecked = parametersUploader.IsCustomParametersEnabled;
            _isInitializing = false;
            cmbParameters.ItemsSource = _parametersView;
        }

        private void Control_Loaded(object sender, RoutedEventArgs e)
        {
            // When the box is checked, the Checked handler already applied the show-all filter
            // during construction.
            if (chbAutoLoad.IsChecked != true)
            {
                ShowGeneralParameters();
            }

            if (!string.IsNullOrEmpty(DocumentSettings.Read(_doc, "unreadable-setting-key")))
            {
                btnUpdate.IsEnabled = true;
            }
        }

        private void chbAutoLoad_Checked(object sender, RoutedEventArgs e)
        {
            btnUpdate.IsEnabled = true;

            // The prompt appears only on a user click, and only when the document has no stored
            // value for this setting.
            if (!_isInitializing && string.IsNullOrEmpty(DocumentSettings.Read(_doc, "unreadable-setting-key")))
            {
                MessageBoxResult answer = MessageBox.Show(
                    LanguageManager.GetText("unreadable-message-key"),
                    LanguageManager.GetText("unreadable-caption-key"),
                    MessageBoxButton.YesNo);

                if (answer == MessageBoxResult.Yes)
                {
                    _parametersUploader.UpdateJob();
                    // The combo box is pointed at an empty list first, so it lets go of the old
                    // view before the new one is bound.
                    cmbParameters.ItemsSource = new List<string>();
                    _parametersView = new ListCollectionView(_parametersUploader.AllParameters);
                    cmbParameters.ItemsSource = _parametersView;
                }
            }

            // Count reflects the current filter. A freshly rebuilt view has no filter, so here it
            // counts every parameter.
            if (_parametersView != null && _parametersView.Count > 0)
            {
                ShowAllParameters();
            }
        }

        private void chbAutoLoad_Unchecked(object sender, RoutedEventArgs e)
        {
            btnUpdate.IsEnabled = false;
            ShowGeneralParameters();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (cmbParameters.SelectedItem != null)
            {
                // If nothing is selected, Tag keeps whatever value it already had.
                Tag = cmbParameters.SelectedItem;
            }
            Close();
        }

        private void ShowGeneralParameters()
        {
            _parametersView.Filter = IsGeneralFamily;
        }

        private void ShowAllParameters()
        {
            _parametersView.Filter = IsAllGood;
        }

        public bool IsGeneralFamily(object familyObject)
        {
            // Any item that is not a FamlParameter is filtered out.
            FamlParameter parameter = familyObject as FamlParameter;
            return parameter != null && parameter.GlobalType == GlobalType.General;
        }

        public bool IsAllGood(object familyObject)
        {
            return true;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            if (_parametersView != null)
            {
                // This stops the view from listening for changes in the uploader's collection
                // after the window is gone.
                _parametersView.DetachFromSourceCollection();
            }
            _parametersView = null;
            cmbParameters.ItemsSource = null;
        }

        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            _parametersUploader.UpdateJob();
            cmbParameters.ItemsSource = new List<string>();
            _parametersView = new ListCollectionView(_parametersUploader.AllParameters);
            cmbParameters.ItemsSource = _parametersView;

            if (_parametersView != null && _parametersView.Count > 0)
            {
                ShowAllParameters();
            }
        }
    }
}
