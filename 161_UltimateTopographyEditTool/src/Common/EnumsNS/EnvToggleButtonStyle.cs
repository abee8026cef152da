/*
 * Two toggle button sizes: Big is 0 and Small is 1.
 */
namespace UltimateTopographyEditTool.Common.EnumsNS
{
    internal enum EnvToggleButtonStyle
    {
        Big = 0,
        Small = 1
    }
}
