/*
 * Code-behind for a XAML user control; the constructor only loads its markup.
 */
using System.Windows.Controls;

namespace AssemblyContentParameterSettings.AssemblyContentParameterWPF.Images {
    public partial class UpdateParameters_gr : UserControl {
        public UpdateParameters_gr() {
            InitializeComponent();
        }
    }
}
