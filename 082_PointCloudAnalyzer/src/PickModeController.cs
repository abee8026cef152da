namespace PointCloudAnalyzer; // the point cloud tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Ends the pick the tool runs in the host (the region's points).
/// </summary>
internal static class PickModeController
{
    /// <summary>
    /// Two Escapes: the first ends the pick, the second the command the host may still hold.
    /// </summary>
    public static void SendEscapeKeys()
    {
        WindowHelper.PressEscape(false);
        WindowHelper.PressEscape(false);
    }
}
