/*
 * Code-behind for a WPF user control. It only loads the layout declared in its XAML and holds no
 * state or logic of its own.
 */
using System.Windows.Controls;
using System.Windows;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.MatchReferenceSurface.Down;
using UltimateTopographyEditTool.Tests.ResultsViewNS.MVVM.ViewModel;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.InsertMidPoints.Up;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.InsertMidPoints.Up
{
    /// <summary>
    /// Interaction logic for InsertMidPointsUpView.xaml
    /// </summary>
    public partial class InsertMidPointsUpView : UserControl
    {



        public InsertMidPointsUpView()
        {
            // Builds the controls declared in the matching XAML file. Without this call the
            // control would show nothing.
            InitializeComponent();
        }


    }



}
