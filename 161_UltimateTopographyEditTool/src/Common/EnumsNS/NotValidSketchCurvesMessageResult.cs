namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// User's answer to a message about invalid sketch curves.
    /// </summary>
    internal enum NotValidSketchCurvesMessageResult
    {
        ResetSketch = 0,
        Ok = 1,
        Cancel = 2
    }
}
