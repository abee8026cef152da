internal static class IntersectionHelper
{
    /// <summary>
    /// A static flag shared by every caller in the process.
    /// </summary>
    private static bool isEnabled;
}
