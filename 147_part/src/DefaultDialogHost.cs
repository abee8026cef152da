using SnapSketchPlan.Common;

/// <summary>
/// The options panel host of versions that have no dialog bar (2027 on): the panel goes directly
/// after row 1 of the host grid.
/// </summary>
internal sealed class DefaultDialogHost : OptionsDialogHost
{
    protected override int GetTargetRow()
    {
        return 1;
    }
}
