/*
 * Stages of splitting, declared in order: cut borders, start splitting, paste lines, finish sketch
 * mode.
 */
namespace InsertCivilData.Common
{
    internal enum SplitStatus
    {
        CutBorders,
        StartSplitting,
        PasteLines,
        FinishSketchMode
    }
}
