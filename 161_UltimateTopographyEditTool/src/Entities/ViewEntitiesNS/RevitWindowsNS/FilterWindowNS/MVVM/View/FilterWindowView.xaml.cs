/*
 * Code-behind for the filter dialog. It sets the window icon from the language manager resolved
 * through the IoC container, then loads the XAML. It also lets callers that hold only an
 * ICloseable close the window.
 */
using System.Windows;
using System.Windows.Controls;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.FilterWindowNS.MVVM.View
{
    using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

    public partial class FilterWindowView : Window, ICloseable
    {
        public FilterWindowView()
        {
            Icon = IoCContainer.ResolveMain<IMultiLangManager>().GetIconImageSource();
            InitializeComponent();
        }

        /// <summary>
        /// Explicit implementation, so it is reachable only through an ICloseable reference; it
        /// forwards to Window.Close.
        /// </summary>
        void ICloseable.Close()
        {
            Close();
        }
    }
}
