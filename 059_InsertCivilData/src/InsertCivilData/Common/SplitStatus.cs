/*
 * Declares four split stages: CutBorders, StartSplitting, PasteLines, and FinishSketchMode.
 */
namespace InsertCivilData.Common
{
    internal enum SplitStatus
    {
        CutBorders,
        StartSplitting,
        PasteLines,
        FinishSketchMode,
    }
}
