namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// User's answer to a message about invalid sketch curves.
    /// </summary>
    internal enum NotValidSketchCurvesMessageResult
    {
        ResetSketch = 0,
        Ok = 1,
        Cancel = 2,
        // Named by the callers; the enum lacked them.
        Apply = 3,
        Continue = 4,
        DeleteDirectShapesFromInvalidCurves = 5,
        NotToResetSketches = 6
    }
}
