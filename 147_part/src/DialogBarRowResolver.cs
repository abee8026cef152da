/*
 * Overrides the target-row lookup of OptionsDialogHost: it reports which row of HostGrid the
 * dialog bar control occupies.
 */
using Autodesk.Revit.UI;
using SnapSketchPlan.Common;
using System.Windows;
using UIFramework;

internal sealed class DialogBarRowResolver : OptionsDialogHost
{
    public DialogBarRowResolver() 
    {
    }

    protected override int GetTargetRow()
    {
        var dockablePane = VisualUtils.FindVisualChild<DialogBarControl>(HostGrid, string.Empty);
        // When no dialog bar control is found, the row falls back to 0.
        if (dockablePane == null) return 0;

        return System.Windows.Controls.Grid.GetRow(dockablePane);
    }
}
