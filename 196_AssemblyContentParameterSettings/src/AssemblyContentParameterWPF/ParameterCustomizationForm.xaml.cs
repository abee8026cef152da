/*
 * A dialog for picking one parameter from the uploader's AllParameters list, shown through a
 * ListCollectionView whose Filter is swapped. With the toggle unchecked, only General parameters
 * are shown. With it checked, the family filter combo box picks all, type or instance parameters.
 * UpdateJob rebuilds the view, both from the update button and from the toggle's prompt when the
 * document holds no stored JSON. OK stores the selection in Tag, and closing detaches the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Reflection;

using Autodesk.Revit.DB;

using AssemblyContentParameterSettings.ParametersBL;
using AssemblyContentParameterSettings.Common;


namespace AssemblyContentParameterSettings.AssemblyContentParameterWPF {
    public partial class ParameterCustomizationForm : Window {
        /// <summary>
        /// Replaced after every UpdateJob, so each rebuild must be followed by applying a filter
        /// again to the new instance.
        /// </summary>
        private ListCollectionView _lcv;
        List<ComboBoxPack> _cbp;
        private Document _doc;
        private ParametersUploader _parametersUploader;
        /// <summary>
        /// OnSwithOn skips its stored-data prompt while this is true; the constructor holds it true
        /// only around its IsChecked assignment.
        /// </summary>
        private bool _isSwitchOn = false;

        public bool IsGeneralFamily(object familyObject) {
            // An item that is not a FamlParameter becomes null here and throws.
            var familia = familyObject as FamlParameter;
            var in1 = familia.GlobalType == GlobalType.General;
            return in1;
        }
        
        public bool IsInstanceFamily(object familyObject) {
            var familia = familyObject as FamlParameter;
            // A null flag counts as a match, so parameters of unknown kind pass both the instance
            // and the type filters.
            var f = !familia.IsIntanceParameterForFamily.HasValue;
            bool @in1;
            if (f) {
                @in1 = true;
            } else {
                var intanceParameterForFamily = familia.IsIntanceParameterForFamily;
                @in1 = intanceParameterForFamily.Value;
            }
            return @in1;
        }
        
        public bool IsTypeFamily(object familyObject) {
            var familia = familyObject as FamlParameter;
            var f = !familia.IsIntanceParameterForFamily.HasValue;
            bool @in1;
            if (f) {
                @in1 = true;
            } else {
                var intanceParameterForFamily = familia.IsIntanceParameterForFamily;
                // Inverse of IsInstanceFamily except for null: false shows here only, true shows
                // only under instance, null shows in both.
                @in1 = !intanceParameterForFamily.Value;
            }
            return @in1;
        }
        
        public bool IsAllGood(object familyObject) {
            return true;
        }
        
        private void ParameterCustomizationForm_Loaded(object sender, RoutedEventArgs e) {
            // The constructor assigned a non-null IsChecked, so .Value reads the bool it was
            // given.
            if (!toggleSwitch.IsChecked.Value) {
                OnTogle();
            }
            // The update button starts enabled only when the document already has stored
            // family-parameter JSON.
            if (StorageUtils.GetCurrentJSONstringForFamilyParameters(_doc) != null) {
                toButtonUpdate.IsEnabled = true;
            }
        }

        private void ParameterCustomizationForm_Closed(object sender, EventArgs e) {
            // Detaching removes the view's link to AllParameters.
            _lcv.DetachFromSourceCollection();
            _lcv = null;
            comboBoxParameters.ItemsSource = null;
        }

        private void comboBoxFamilyFilter_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (_lcv != null) {
                if (_lcv.Count > 0) {
                    // While the toggle is unchecked the General-only filter stays, whatever the
                    // combo box shows; an empty view is also left unchanged.
                    if (toggleSwitch.IsChecked.Value) {
                        int selectedIndex = comboBoxFamilyFilter.SelectedIndex;
                        // Index 0 shows all, 1 type parameters, 2 instance parameters.
                        switch (selectedIndex) {
                        case 0: {
                            OnTogle(null);
                            break;
                        }
                        case 1: {
                            OnTogle(false);
                            break;
                        }
                        case 2: {
                            OnTogle(true);
                            break;
                        }
                        }
                    }
                }
            }
        }

        private void OnSwithOn(object sender, RoutedEventArgs e) {
            toButtonUpdate.IsEnabled = true;
            if (!_isSwitchOn) {
                if (StorageUtils.GetCurrentJSONstringForFamilyParameters(_doc) == null) {
                    if (MessageBox.Show(MultiLan.Library.Translate("Источник"), 
                                        MultiLan.Library.Translate("Источник"), 
                                        MessageBoxButton.YesNo) == MessageBoxResult.Yes) {
                        _parametersUploader.UpdateJob();
                        // The combo box is pointed at an empty list before the new view is
                        // assigned, so it holds no reference to the old view.
                        comboBoxParameters.ItemsSource = new List<string>();
                        _lcv = new ListCollectionView(_parametersUploader.AllParameters);
                        comboBoxParameters.ItemsSource = _lcv;
                    }
                }
            }
            // The combo box's filter is applied to whichever view exists, whether or not it was
            // rebuilt above.
            if (_lcv != null) {
                if (_lcv.Count > 0) {
                    int selectedIndex = comboBoxFamilyFilter.SelectedIndex;
                    switch (selectedIndex) {
                    case 0: {
                        OnTogle(null);
                        break;
                    }
                    case 1: {
                        OnTogle(false);
                        break;
                    }
                    case 2: {
                        OnTogle(true);
                        break;
                    }
                    }
                }
            }
        }
        
        private void OnSawithOff(object sender, RoutedEventArgs e) {
            toButtonUpdate.IsEnabled = false;
            this.OnTogle();
            // Setting the index raises SelectionChanged, but that handler changes nothing while
            // the toggle is unchecked.
            comboBoxFamilyFilter.SelectedIndex = 1;
        }

        private void BcloseClick(object sender, RoutedEventArgs e) {
            Close();
        }

        private void BOkClick(object sender, RoutedEventArgs e) {
            // With no selection, Tag keeps its previous value, and the caller reads Tag after
            // Close.
            if (comboBoxParameters.SelectedItem != null) {
                this.Tag = comboBoxParameters.SelectedItem;
            }
            Close();
        }

        #region Helpers
        private void OnTogle() {
            _lcv.Filter = new Predicate<object>(IsGeneralFamily);
        }

        private void OnTogle(bool? isInstance) {
            if (!isInstance.HasValue) {
                _lcv.Filter = new Predicate<object>(IsAllGood);
                return;
            }
            if (!isInstance.Value) {
                _lcv.Filter = new Predicate<object>(IsTypeFamily);
                return;
            }
            _lcv.Filter = new Predicate<object>(IsInstanceFamily);
        }
        #endregion
        
        /// <summary>
        /// Runs UpdateJob without the stored-data prompt, then applies the combo box's filter
        /// without checking the toggle, unlike the selection handler.
        /// </summary>
        private void toButtonUpdate_Click(object sender, RoutedEventArgs e) {
            _parametersUploader.UpdateJob();
            comboBoxParameters.ItemsSource = new List<string>();
            _lcv = new ListCollectionView(_parametersUploader.AllParameters);
            comboBoxParameters.ItemsSource = _lcv;

            if (_lcv != null) {
                if (_lcv.Count > 0) {
                    int selectedIndex = comboBoxFamilyFilter.SelectedIndex;
                    switch (selectedIndex) {
                    case 0: {
                        OnTogle(null);
                        break;
                    }
                    case 1: {
                        OnTogle(false);
                        break;
                    }
                    case 2: {
                        OnTogle(true);
                        break;
                    }
                    }
                }
            }
        }

        
        public ParameterCustomizationForm(Document doc, ParametersUploader parametersUploader) {
            InitializeComponent();
            _ = Assembly.GetExecutingAssembly().GetName().Name;
            Icon = MultiLan.ResourceConfigurator.Icon;
            _doc = doc;
            _parametersUploader = parametersUploader;
            // The view must exist before IsChecked is assigned below, because the filter helpers
            // dereference _lcv.
            _lcv = new ListCollectionView(_parametersUploader.AllParameters);
            _cbp = ComboBoxPack.CreateList();
            comboBoxFamilyFilter.ItemsSource = _cbp;
            // First throws InvalidOperationException if no entry's Comment matches.
            comboBoxFamilyFilter.SelectedItem = _cbp.Where(he => he.Comment == Families.GetGlobalTypeComment()).First();
            _isSwitchOn = true;
            // Bracketing with _isSwitchOn keeps this assignment from triggering the UpdateJob
            // prompt in OnSwithOn.
            toggleSwitch.IsChecked = new bool?(parametersUploader.IsCustomParametersEnabled);
            _isSwitchOn = false;
            comboBoxParameters.ItemsSource = _lcv;
        }
    }
}
