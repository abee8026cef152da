namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Which way a normal points; Zero covers the case with no vertical component.
    /// </summary>
    internal enum NormalOrientation
    {
        Up = 0,
        Down = 1,
        Zero = 2,
        // Named by the callers; the enum lacked them.
        NonFlat = 3
    }
}
