/*
 * UserControl whose constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.View.AdditionalViews;

public partial class DrawAdditionalView : UserControl {
	public DrawAdditionalView()
	{
		InitializeComponent();
	}
}
