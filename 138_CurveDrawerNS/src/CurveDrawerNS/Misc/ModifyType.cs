/*
 * Editing operations on sketch curves, from delete and split to clipboard and paste variants. Each
 * has an explicit integer from 0 to 21, so values stay fixed if reordered.
 */
namespace CurveDrawerNS.Misc;

public enum ModifyType
{
    Delete = 0,
    Split = 1,
    Move = 2,
    Copy = 3,
    MirrorByPicking = 4,
    MirrorByDrawing = 5,
    Offset = 6,
    TrimExtend = 7,
    TrimExtendBoth = 8,
    FinishSketch = 9,
    CancelSketch = 10,
    Selection = 11,
    Paste = 12,
    /// <summary>
    /// The paste variants, 12 through 17, differ in where the pasted curves go.
    /// </summary>
    PasteAlignedToLevels = 13,
    PasteToSelectedViews = 14,
    PasteToCurrentView = 15,
    PasteToSamePlace = 16,
    PasteToPickedLevel = 17,
    CopyToClipboard = 18,
    CutToClipboard = 19,
    Align = 20,
    Rotate = 21,
}
