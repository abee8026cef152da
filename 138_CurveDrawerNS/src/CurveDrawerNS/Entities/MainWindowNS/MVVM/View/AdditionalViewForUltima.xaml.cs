/*
 * UserControl whose constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.View;

public partial class AdditionalViewForUltima : UserControl {
	public AdditionalViewForUltima()
	{
		InitializeComponent();
	}
}
