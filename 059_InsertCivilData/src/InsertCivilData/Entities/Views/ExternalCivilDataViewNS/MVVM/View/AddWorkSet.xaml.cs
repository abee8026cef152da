using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using MultiLan;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.View
{
    /// <summary>
    /// Interaction logic for AddWorkSet.xaml
    /// </summary>
    public partial class AddWorkSet : Window
    {
        private string _filePath;
        /// <summary>
        /// filePath is the key under which the chosen workset is stored in WorksetFilesDictionary.
        /// </summary>
        public AddWorkSet(string filePath)
        {
            InitializeComponent();
            SetIcon();
            _filePath = filePath;
            try
            {

            }
            catch
            {
                
            }
        }
        
        private void SetIcon()
        {
            Icon = ResourceConfigurator.Icon;

            if (Icon == null)
            {
                try
                {
                    string itemNameEvaluated = Assembly.GetExecutingAssembly().GetName().Name;
                    Icon = new BitmapImage(new System.Uri("pack://application:,,,/" + itemNameEvaluated + ";component/icons/icon.png"));

                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Call this after DataContext is set, because the model is cast from it without a null
        /// check. If no workset has been stored for this file yet, the combo box keeps the list its markup
        /// binds (WorksetsItems) with nothing selected.
        /// </summary>
        public void SetDefault()
        {
            ExternalCivilDataViewModel model = (ExternalCivilDataViewModel)DataContext;
            if (model.WorksetFilesDictionary.ContainsKey(_filePath))
            {
                Binding binding = new Binding(nameof(ExternalCivilDataViewModel.WorksetsItems))
                {
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };
                WorksetComboBox.SetBinding(ItemsControl.ItemsSourceProperty, binding);
                WorksetComboBox.Items.Refresh();
                // Worksets are matched by Id rather than by reference, because the stored workset
                // and the items in WorksetsItems need not be the same instances.
                foreach (Autodesk.Revit.DB.Workset preview in WorksetComboBox.Items)
                {
                    if (preview.Id == model.WorksetFilesDictionary[_filePath].Id)
                    {
                        WorksetComboBox.SelectedItem = preview;
                    }

                }
            }
        }


        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// With no selection, the dialog closes and any workset already stored for the file stays
        /// unchanged. Otherwise the selection is added for a new path or overwrites the existing
        /// one, so each file has at most one workset.
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            ExternalCivilDataViewModel model = (ExternalCivilDataViewModel)DataContext;
            if (WorksetComboBox.SelectedItem != null)
            {
                Autodesk.Revit.DB.Workset w = (Autodesk.Revit.DB.Workset)WorksetComboBox.SelectedItem;
                if (!model.WorksetFilesDictionary.ContainsKey(_filePath))
                {
                    model.WorksetFilesDictionary.Add(_filePath, w);
                }
                else
                {
                    model.WorksetFilesDictionary[_filePath] = w;
                }
            }
            this.Close();

        }
    }
}
