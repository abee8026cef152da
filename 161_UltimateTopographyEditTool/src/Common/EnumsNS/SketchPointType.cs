namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Role of a picked sketch point; Undefined is the default.
    /// </summary>
    internal enum SketchPointType
    {
        Undefined = 0,
        Origin = 1,
        XAxis = 2,
        YAxis = 3,
        VerticalDirection = 4
    }
}
