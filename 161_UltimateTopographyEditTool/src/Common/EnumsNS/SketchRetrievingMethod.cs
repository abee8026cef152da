namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Whether the sketch is modified or the initial sketch is used.
    /// </summary>
    internal enum SketchRetrievingMethod
    {
        ModifySketch = 0,
        UseInitialSketch = 1
    }
}
