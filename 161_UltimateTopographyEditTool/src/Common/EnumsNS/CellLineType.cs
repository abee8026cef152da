/*
 * Two cell line orientations: Horizontal is 0 and Vertical is 1.
 */
namespace UltimateTopographyEditTool.Common.EnumsNS
{
    internal enum CellLineType
    {
        Horizontal = 0,
        Vertical = 1
    }
}
