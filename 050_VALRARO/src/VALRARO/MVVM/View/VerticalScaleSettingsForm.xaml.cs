/*
 * Code-behind for a WPF settings window that can be closed through ICloseable. It reads an
 * EnvTextBox static property before loading its XAML, then applies the shared icon.
 */
using VALRARO.MVVM.VM;
using EnvironmentTextBox;
using Autodesk.Revit.DB;
using MultiLan;
using System.Windows;

namespace VALRARO.MVVM.View
{
    /// <summary>
    /// Логика взаимодействия для VerticalScaleSettingsForm.xaml
    /// </summary>
    public partial class VerticalScaleSettingsForm : Window, ICloseable
    {
        public VerticalScaleSettingsForm()
        {
            var unit = EnvTextBox.UnitTypeProperty; //Инициализация для EnvTextBox
            InitializeComponent();
            // Set after InitializeComponent, so this value wins over any icon given in the XAML.
            this.Icon = ResourceConfigurator.Icon;
        }
    }
}
