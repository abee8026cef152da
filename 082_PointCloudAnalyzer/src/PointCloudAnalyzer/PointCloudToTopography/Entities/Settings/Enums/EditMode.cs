namespace PointCloudAnalyzer.PointCloudToTopography.Entities.Settings.Enums
{
    /// <summary>
    /// How the terrain is edited: Simple until the session is set otherwise.
    /// </summary>
    public enum EditMode
    {
        Simple,
        Complex
    }
}
