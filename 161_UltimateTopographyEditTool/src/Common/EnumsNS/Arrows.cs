/*
 * Four arrow directions, Left, Right, Up and Down, numbered 0 to 3.
 */
namespace UltimateTopographyEditTool.Common.EnumsNS
{
    internal enum Arrows
    {
        Left = 0,
        Right = 1,
        Up = 2,
        Down = 3
    }
}
