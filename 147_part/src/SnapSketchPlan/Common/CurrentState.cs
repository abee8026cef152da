namespace SnapSketchPlan.Common
{
    /// <summary>
    /// State shared between the snap and the later restore of the work plane.
    /// </summary>
    internal static class CurrentState
    {
        /// <summary>
        /// Whether the view showed its work plane before the snap showed it.
        /// </summary>
        public static bool IsWorkPlaneVisible { get; set; }
    }
}
