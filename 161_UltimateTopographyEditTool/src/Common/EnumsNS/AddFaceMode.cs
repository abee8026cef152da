namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// How a face is added: the whole face, or a specified mesh.
    /// </summary>
    internal enum AddFaceMode
    {
        WholeFace = 0,
        SpecifyMesh = 1,
        // Named by the callers; the enum lacked them.
        FlatToEdge = 2,
        Ignore = 3
    }
}
