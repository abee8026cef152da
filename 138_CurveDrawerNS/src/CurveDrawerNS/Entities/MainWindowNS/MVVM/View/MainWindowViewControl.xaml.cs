/*
 * Code-behind for a user control whose constructor takes a Revit Document and builds the control
 * from its XAML markup.
 */
using Autodesk.Revit.DB;
using System.Windows;
using System.Windows.Controls;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.View
{
    /// <summary>
    /// Interaction logic for MainWindowViewControl.xaml
    /// </summary>
    public partial class MainWindowViewControl : UserControl
    {
        public MainWindowViewControl(Document document)
        {

            InitializeComponent();
        }


    }
}
