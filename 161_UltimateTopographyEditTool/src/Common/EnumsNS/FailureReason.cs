/*
 * Failure causes: the slab shape editor, an invalid sketch, or None (2).
 */
namespace UltimateTopographyEditTool.Common.EnumsNS
{
    internal enum FailureReason
    {
        SlabShapeEditorFailed = 0,
        InValidSketch = 1,
        None = 2
    }
}
