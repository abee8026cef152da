namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
internal static class IntersectionHelper
{
    /// <summary>
    /// A static flag shared by every caller in the process.
    /// </summary>
    private static bool isEnabled;
}
