/*
 * Four cell directions, 0 to 3, with down named Bottom.
 */
namespace UltimateTopographyEditTool.Common.EnumsNS
{
    internal enum CellDirection
    {
        Up = 0,
        Bottom = 1,
        Left = 2,
        Right = 3
    }
}
