namespace rvtUtilities.TalbeRio.Preview.Properties
{
    /// <summary>
    /// The resources that name the outside flag (a type and its static bool property) that thins
    /// the preview curves. The resource data is not shipped: each entry reads as missing (null), as
    /// a resource manager gives for a missing key.
    /// </summary>
    internal static class Resources
    {
        internal static string iconWP1 => null;

        internal static string iconWPTP => null;
    }
}
