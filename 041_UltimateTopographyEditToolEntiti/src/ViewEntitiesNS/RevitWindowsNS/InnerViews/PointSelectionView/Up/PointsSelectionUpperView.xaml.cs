/*
 * Code-behind for a WPF user control that loads its markup and, when Enter is released in an
 * element wired to its key-up handler, moves keyboard focus to LabelControl.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.PointSelectionView.Up;

/// <summary>
///     Interaction logic for PointsSelectionUpperView.xaml
/// </summary>
public partial class PointsSelectionUpperView : UserControl
{
    public PointsSelectionUpperView()
    {
        InitializeComponent();
    }

    #region Methods

    private void UIElement_OnKeyUp(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.Enter)
        {
            return;
        }

        // Any key other than Enter returned above, so only Enter shifts focus here.
        LabelControl.Focus();
    }

    #endregion //End of methods
}
