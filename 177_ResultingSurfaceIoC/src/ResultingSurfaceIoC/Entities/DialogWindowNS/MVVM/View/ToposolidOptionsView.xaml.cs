/*
 * A WPF window that loads its XAML when built; starting it through IStartable closes it.
 */
using System.Windows;

namespace ResultingSurfaceIoC.Entities.DialogWindowNS.MVVM.View
{
    public partial class ToposolidOptionsView : Window, IStartable
    {
        public ToposolidOptionsView()
        {
            InitializeComponent();
        }
        
        void IStartable.Start()
        {
            Close();
        }
        
    }
}
