/*
 * Code-behind for a WPF user control whose content comes entirely from its XAML; the constructor
 * only builds that content.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using UltimateTopographyEditTool.Properties;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.StartView.Down
{
    /// <summary>
    /// Логика взаимодействия для StartViewDown.xaml
    /// </summary>
    public partial class StartViewDown : UserControl
    {
        public StartViewDown() : base()
        {
            // InitializeComponent is generated from the XAML and creates the declared elements;
            // without this call the control stays empty.
            this.InitializeComponent();
        }
    }
}
