/*
 * Code-behind for the Simplify Down user control; the constructor only loads its XAML-defined
 * content.
 */
using System.CodeDom.Compiler;
using System.Windows.Controls;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.Simplify.Down;

public partial class SimplifyDownView : UserControl
{
    public SimplifyDownView()
    {
        InitializeComponent();
    }
}
