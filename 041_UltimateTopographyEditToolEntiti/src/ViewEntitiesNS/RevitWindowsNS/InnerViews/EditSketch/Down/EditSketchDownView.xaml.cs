/*
 * WPF user control that wraps a caller-supplied user control, showing it as the content of an
 * element declared in its own markup.
 */
using System.Windows.Controls;

using UserControl = System.Windows.Controls.UserControl;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.EditSketch.Down
{
    /// <summary>
    /// Logique d'interaction pour EditSketchDownView.xaml
    /// </summary>
    public partial class EditSketchDownView : UserControl
    {
        public EditSketchDownView(UserControl userControl)
        {
            InitializeComponent();

            // This must follow InitializeComponent, because that call creates the element named
            // Control.
            this.Control.Content = userControl;
        }
    }
}
