/// <summary>
/// Mutable holder of height, offset and spacing, all zero by default, plus an enabled flag
/// defaulting to true.
/// </summary>
sealed class WallOffsets
{
    public double Height;
    public double Offset = 0d;
    public double Spacing = 0d;
    public bool IsEnabled = true;
}
