namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Kinds of buffer: triangles, edges or contour lines.
    /// </summary>
    internal enum BufferType
    {
        Triangle = 0,
        Edge = 1,
        Isogyps = 2
    }
}
