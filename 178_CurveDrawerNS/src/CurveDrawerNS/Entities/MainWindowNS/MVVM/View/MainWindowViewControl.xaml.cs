/*
 * User control built from its XAML; it takes a Revit Document when it is constructed.
 */
using Autodesk.Revit.DB;
using System.Windows.Controls;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.View
{
    public partial class MainWindowViewControl : UserControl
    {
        public MainWindowViewControl(Document document)
        {
            InitializeComponent();
        }
    }
}
