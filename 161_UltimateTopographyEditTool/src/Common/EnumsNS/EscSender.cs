namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Identifies who or what triggered an escape, so handlers can respond differently to user and
    /// internal cancels.
    /// </summary>
    internal enum EscSender
    {
        /// <summary>
        /// Explicit values keep the numbers fixed even if members are reordered.
        /// </summary>
        Cancel = 0,
        Finish = 1,
        Updater = 2,
        User = 3,
        MovePointHook = 4,
        ChangeMainMode = 5,
        AddPointsHook = 6,
        Radiobutton = 7,
        Apply = 8,
        SpecifySurfaceHook = 9,
        SpecifySurfaceApply = 10,
        EditSketch = 11,
        Button = 12,
        Window = 13,
        NotUser = 14
    }
}
