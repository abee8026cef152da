/*
 * Code-behind for the toposolid options dialog window. CloseWindow lets code that holds it only as
 * a DialogParameter close it.
 */
using System.Windows;

namespace FloorToToposolidConverter.Entities.DialogWindowNS.MVVM.View
{
    /// <summary>
    /// Interaction logic for ToposolidOptionsView.xaml
    /// </summary>
    public partial class ToposolidOptionsView : Window, DialogParameter
    {
        public ToposolidOptionsView()
        {
            InitializeComponent();
        }

        public void CloseWindow()
        {
            Close();
        }
    }
}
