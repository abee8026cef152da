/*
 * Which end to collect from: first, second or both, 0 to 2.
 */
namespace UltimateTopographyEditTool.Common.EnumsNS
{
    internal enum CollectType
    {
        FirstEnd = 0,
        SecondEnd = 1,
        BothEnds = 2
    }
}
