namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// default(Direction) is Left.
/// </summary>
internal enum Direction
{
    Left = 0,
    Right = 1,
    Up = 2,
    Down = 3,
}
