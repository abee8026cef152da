/*
 * Lower edit-sketch panel that shows a caller-supplied UserControl inside its contentHost element.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.EditSketch.Down
{
    /// <summary>
    /// Логика взаимодействия для EditSketchDownView.xaml
    /// </summary>
    public partial class EditSketchDownView
    {
        public EditSketchDownView(System.Windows.Controls.UserControl userControl)
        {
            InitializeComponent();
            // This runs after InitializeComponent because that call creates contentHost; before
            // it, the field would still be null.
            this.contentHost.Content = userControl;
        }
    }
}
