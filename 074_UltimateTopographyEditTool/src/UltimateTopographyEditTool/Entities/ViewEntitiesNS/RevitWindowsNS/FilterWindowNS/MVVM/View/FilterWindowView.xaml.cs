/*
 * WPF window code-behind whose IDataLoader.Load simply closes it. Because the interface is
 * implemented explicitly, Load is reached only through an IDataLoader reference.
 */
using System.Windows;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.FilterWindowNS.MVVM.ViewModel;
using VmLocator = UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.FilterWindowNS.MVVM.ViewModel.VmLocator;
using UltimateTopographyEditTool.GlobalNS;
namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.FilterWindowNS.MVVM.View
{
    public partial class FilterWindowView : Window, IDataLoader
    {
        public FilterWindowView()
        {
            InitializeComponent();
        }

        void IDataLoader.Load()
        {
            Close();
        }
    }
}
