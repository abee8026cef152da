/*
 * Keys for text fetched through LocalizationHelper.GetText. The settings view model uses the four
 * direction keys for combo box names and StrShow/StrHide for the toggle button caption.
 */
namespace MatchSlope.Common.MultilangManagerNS
{
  public enum MultiLangKey
  {
    BtnCancelText = 0,
    BtnOkText = 1,
    CaptionMatchSlope = 2,
    FilterSelectSlabsForEditingText = 3,
    FilterSelectTargetSlabsText = 4,
    LbAccuracyText = 5,
    LbMatchMethodText = 6,
    LbMatchSlopeText = 7,
    LbRelatedElevationText = 8,
    LbResetExistingShapeText = 9,
    StrBaseToBase = 10,
    StrBaseToTop = 11,
    StrHide = 12,
    StrNo = 13,
    StrShow = 14,
    StrTopToBase = 15,
    StrTopToTop = 16,
    TransactGrMatchSlopeText = 17,
    TransactGrSelectionText = 18,
    TxtItemSelectedText = 19,
    ProgressBarTitle = 20,
    MsgNoSuitableFaces = 21
  }
}
