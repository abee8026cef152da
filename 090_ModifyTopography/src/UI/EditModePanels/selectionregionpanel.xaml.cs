/*
 * Controls the selection region. It hands sketch editing to an external event and rebuilds the
 * grid when region inversion is toggled. Starting a sketch edit sets EditSketchActive and disables
 * the primary window and object picking; nothing in this class restores them.
 */
using MLED;
using System.Windows;
using System.Windows.Controls;
using ModifyTopography.Builders;
using ModifyTopography.Common.Settings;
using ModifyTopography.SelectionRegion.EditSketch;
using ModifyTopography.UI.Tools;

namespace ModifyTopography.UI.EditModePanels
{
    /// <summary>
    /// Логика взаимодействия для SelectionRegionPanel.xaml
    /// </summary>
    public partial class SelectionRegionPanel : UserControl
    {
        public SelectionRegionPanel()
        {
            InitializeComponent();

            //Отключаем кнопку редактирования для версий меньше 2022
            btnEditSketch.Visibility = int.Parse(GlobalSettings.Application.VersionNumber) < 2022 ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Static, so the flag is shared by every panel instance. It is set to true here and never
        /// reset in this class.
        /// </summary>
        public static bool EditSketchActive = false;

        private void btnEditSketch_Click(object sender, RoutedEventArgs args)
        {
            EditSketchActive = true;
            PluginSettings.PrimaryWindow.IsEnabled = false;
            PluginSettings.ExternalEventRequest = EditSketchHandler.Instance.Raise();
            PickObjectManager.IsEnabled = false;
        }

        //Перерисовка точек и контуров с учетом инверсии
        private void checkBoxInvertRegion_Checked(object sender, RoutedEventArgs args)
        {
            // IsChecked.Value assumes the check box is not in the null state. The setting is
            // stored before CreateGrid, so the rebuild uses the new inversion.
            EditingSettings.GridSettings.InvertRegion = ((CheckBox)sender).IsChecked.Value;
            GridBuilder.CreateGrid(ifForm: true);
        }
    }
}
