/*
 * Code-behind for the upper slope-path panel, declared as a UserControl; construction runs
 * InitializeComponent, which builds the content described by its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.View;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.ViewEntities.FilterWindowNS;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SlopePath.Up
{
    public partial class SlopePathUpView : UserControl
    {
        public SlopePathUpView()
        {
            InitializeComponent();
        }
    }
}
