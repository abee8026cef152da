/*
 * Code-behind for the Slope Path Down user control; the constructor only loads its XAML-defined
 * content.
 */
using System.CodeDom.Compiler;
using System.Windows.Controls;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SlopePath.Down;

public partial class SlopePathDownView : UserControl
{
    public SlopePathDownView()
    {
        InitializeComponent();
    }
}
