namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Reason for a restart; Undefined is the default.
    /// </summary>
    internal enum RestartType
    {
        Undefined = 0,
        ReconsiderSketch = 1,
        EditSketch = 2,
        EditType = 3,
        // Named by the callers; the enum lacked them.
        EditSketchPostMaster = 4,
        FinishEnginering = 5,
        ReEditTopoMassInstance = 6,
        ReceSketchPlaneAndLevelsAndRooms = 7,
        Sketch = 8
    }
}
