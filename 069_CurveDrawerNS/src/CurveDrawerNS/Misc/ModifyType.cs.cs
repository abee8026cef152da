/*
 * Names editing operations; no values are given, so each takes its position, with Delete being 0.
 */
namespace CurveDrawerNS.Misc
{
    public enum ModifyType
    {
        Delete,
        Split,
        Move,
        Copy,
        MirrorByPicking,
        MirrorByDrawing,
        Offset,
        TrimExtend,
        TrimExtendBoth,
        FinishSketch,
        CancelSketch,
        Selection,
        Paste,
        PasteAlignedToLevels,
        PasteToSelectedViews,
        PasteToCurrentView,
        PasteToSamePlace,
        PasteToPickedLevel,
        CopyToClipboard,
        CutToClipboard,
        Align,
        /// <summary>
        /// Rotate, the last member, is 21; inserting a member earlier shifts every later value.
        /// </summary>
        Rotate
    }
}
