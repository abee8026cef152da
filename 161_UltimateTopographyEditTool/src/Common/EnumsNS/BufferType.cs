namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Kinds of buffer: triangles, edges or contour lines.
    /// </summary>
    internal enum BufferType
    {
        Triangle = 0,
        Edge = 1,
        Isogyps = 2,
        // Named by the callers; the enum lacked them.
        Edges = 3,
        Isogypses = 4,
        Planes = 5,
        Triagles = 6
    }
}
