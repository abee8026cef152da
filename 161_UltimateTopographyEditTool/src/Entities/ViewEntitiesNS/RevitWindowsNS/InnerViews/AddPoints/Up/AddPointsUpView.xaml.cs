/*
 * Code-behind for a WPF user control that only loads its XAML layout and holds no logic or state.
 */
using System.Windows.Controls;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddPoints.Up
{
	/// <summary>
	/// Interaction logic for AddPointsUpView.xaml
	/// </summary>
	public partial class AddPointsUpView : UserControl
	{
		public AddPointsUpView()
		{
			this.InitializeComponent();
		}
	}
}
