/*
 * Code-behind for a WPF user control that shows a user control passed in by the caller inside its
 * own XAML layout.
 */
using System.Windows.Controls;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.EditSketch.Down
{
	/// <summary>
	/// Interaction logic for EditSketchDownView.xaml
	/// </summary>
	public partial class EditSketchDownView : UserControl
	{
		public EditSketchDownView(UserControl userControl)
		{
			this.InitializeComponent();
			// This must run after InitializeComponent, because the element named Control exists
			// only once the XAML has loaded.
			Control.Content = userControl;
		}
	}
}
