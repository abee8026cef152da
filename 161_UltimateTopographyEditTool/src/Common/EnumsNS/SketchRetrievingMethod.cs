namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Whether the sketch is modified or the initial sketch is used.
    /// </summary>
    internal enum SketchRetrievingMethod
    {
        ModifySketch = 0,
        UseInitialSketch = 1,
        // Named by the callers; the enum lacked them.
        Block = 2,
        Elements = 3,
        Repeat = 4
    }
}
