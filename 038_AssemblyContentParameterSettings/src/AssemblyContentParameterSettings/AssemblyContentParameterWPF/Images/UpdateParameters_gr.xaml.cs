/*
 * Code-behind for a user control whose constructor only loads the content defined in its XAML.
 */
using System.Windows.Controls;

namespace AssemblyContentParameterSettings.AssemblyContentParameterWPF.Images
{
    /// <summary>
    /// Логика взаимодействия для UpdateParameters_gr.xaml
    /// </summary>
    public partial class UpdateParameters_gr : UserControl
    {
        public UpdateParameters_gr()
        {
            InitializeComponent();
        }
    }
}
