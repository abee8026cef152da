/*
 * Two creation kinds: Reference is 0 and Final is 1.
 */
namespace UltimateTopographyEditTool.Common.EnumsNS
{
    internal enum CreationType
    {
        Reference = 0,
        Final = 1
    }
}
