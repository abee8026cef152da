/*
 * Code-behind for a WPF user control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddPoints.Down
{
	public partial class AddPointsDownView : UserControl
	{
		public AddPointsDownView()
		{
			InitializeComponent();
		}
	}
}
