/*
 * Code-behind for a user control that does nothing beyond loading its XAML content when created.
 */
using System.Windows.Controls;

namespace AssemblyContentParameterSettings.AssemblyContentParameterWPF.Images
{
    /// <summary>
    /// Логика взаимодействия для UpdateParameters.xaml
    /// </summary>
    public partial class UpdateParameters : UserControl
    {
        public UpdateParameters()
        {
            InitializeComponent();
        }
    }
}
