/*
 * Lets the user pick a Rhino file for the owner window, which must be a RhinoStuffWindow because
 * every lookup casts it to that type. On OK, the chosen path is first compared with the paths
 * already listed in the owner's list view. A match offers Reload, which goes through the
 * ExternalCivilDataViewModel taken from DataContext. Otherwise units, path and file existence are
 * checked before the dialog closes with true. The radio buttons write the shared or internal
 * choice into the same view model.
 */
using Autodesk.Revit.UI;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using MultiLan;
using Rhino.FileIO;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.View.Controls;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;

namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.View
{
    /// <summary>
    /// Interaction logic for AddRhinoFileWindow.xaml
    /// </summary>
    public partial class AddRhinoFileWindow : Window
    {

        /// <summary>
        /// GetFilesPaths and GetRhinocontrolByNameFile cast this to RhinoStuffWindow, so passing
        /// any other Window type makes them throw InvalidCastException.
        /// </summary>
        internal Window _window;
        public AddRhinoFileWindow(Window window)
        {
            InitializeComponent();
            _window = window;
            SetIcon();

            try
            {
            }
            catch
            {
                
            }
        }

        private void SetIcon()
        {
            // ResourceConfigurator.Icon is tried first. Only when it yields null does the window
            // load icon.png packed in this assembly, addressed through the assembly's short name.
            // An error while loading that file is swallowed, leaving the window without an icon.
            Icon = ResourceConfigurator.Icon;

            if (Icon == null)
            {
                try
                {
                    string itemNameEvaluated = Assembly.GetExecutingAssembly().GetName().Name;
                    Icon = new BitmapImage(new Uri("pack://application:,,,/" + itemNameEvaluated + ";component/icons/icon.png"));

                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Returns the path text of each RhinoFileControl in the owner's list view, in list order.
        /// Button_OK_Click uses this list to detect a file that is already listed.
        /// </summary>
        internal List<string> GetFilesPaths()
        {
            var paths = new List<string>();
            RhinoStuffWindow window = (RhinoStuffWindow)_window;
            foreach (RhinoFileControl control in window.rhinoFilesListView.Items)
            {
                paths.Add(control.rhinoFilePath.Text);
            }
            return paths;
        }

        /// <summary>
        /// Returns the first listed control whose path text equals filepath by ordinal,
        /// case-sensitive comparison, or null when none matches.
        /// </summary>
        internal RhinoFileControl GetRhinocontrolByNameFile(string filepath)
        {
            RhinoStuffWindow window = (RhinoStuffWindow)_window;
            foreach (RhinoFileControl control in window.rhinoFilesListView.Items)
            {
                if (control.rhinoFilePath.Text == filepath)
                {
                    return control;
                }
            }
            return null;
        }

        public void SetUnitDefaultValue()
        {
        }

        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();

        }

        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            // The duplicate check runs before validation, so a listed file shows the Reload prompt
            // even when no units are chosen.
            List<string> paths = GetFilesPaths();
            if (paths.Contains(RhinoFileTextbox.Text))
            {
                TaskDialog taskDialog = new TaskDialog("Rhino Manager");
                taskDialog.MainInstruction = "This file is already opened.";
                taskDialog.MainContent = "This file is already opened.";
                taskDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, "Reload");
                taskDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, "Exit");
                var result = taskDialog.Show();
                // On Reload, the view model receives the owner window, the matching control and
                // the path. The dialog then closes with false, the same result Cancel gives.
                if (result == TaskDialogResult.CommandLink1)
                {
                    var rhinoControl = this.GetRhinocontrolByNameFile(this.RhinoFileTextbox.Text);
                    ExternalCivilDataViewModel viewmodel = (ExternalCivilDataViewModel)DataContext;
                    viewmodel.Reload(_window, rhinoControl, RhinoFileTextbox.Text);
                    DialogResult = false;
                    Close();
                    return;
                }
                else
                    {
                    // DialogResult is left unset, so the dialog stays open; Focus keeps the
                    // user in the window to change the selection.
                    Focus();
                    return;
                }

            }

            // The checks run in order: units, then empty path, then missing file. The first one
            // that fails shows its message and keeps the dialog open. Only when all three pass
            // does DialogResult become true.
            if(RhinoUnitsCombobox.SelectedItem == null)
            {
                MessageBox.Show("Rhino units are not defined.", "Rhino Manager", MessageBoxButton.OK);
                Focus();
            }
            else if (string.IsNullOrEmpty(RhinoFileTextbox.Text))
            {
                MessageBox.Show("Rhino file not defined", "Rhino Manager", MessageBoxButton.OK);
                Focus();
            }
            else if (!File.Exists(RhinoFileTextbox.Text))
            {
                MessageBox.Show("Rhino file not defined", "Rhino Manager", MessageBoxButton.OK);
                Focus();

            }
            else
            {
                DialogResult = true;
                Close();

            }

            
        }

        


        private void RhinoFileTextbox_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        /// <summary>
        /// Both radio buttons share this handler, and it always sets IsShared and IsInternal as
        /// opposites. A null DataContext skips the update. If neither button is checked, both flags
        /// keep their values.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            ExternalCivilDataViewModel viewmodel = (ExternalCivilDataViewModel)DataContext;
            if (viewmodel != null)
            {
                if (SharedRadioButton.IsChecked ?? false)
                {
                    viewmodel.IsShared = true;
                    viewmodel.IsInternal = false;
                }
                else if (InternalRadioButton.IsChecked ?? false)
                {
                    viewmodel.IsShared = false;
                    viewmodel.IsInternal = true;
                }
            }
        }

        private void RhinoLayersCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var name = RhinoLayersCombobox.SelectedItem;
        }
    }
}
