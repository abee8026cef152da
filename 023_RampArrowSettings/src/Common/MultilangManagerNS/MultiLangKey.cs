/*
 * Enumerates keys for user-facing text: buttons, labels, a caption, messages and transaction
 * names.
 */
using RampArrowSettings.Common.MultilangManagerNS;

namespace RampArrowSettings.Common.MultilangManagerNS
{
    public enum MultiLangKey
    {
        /// <summary>
        /// Values are implicit, starting at zero in declaration order, so inserting or reordering
        /// members renumbers later keys.
        /// </summary>
        BtnApplyText ,
        BtnCancelText ,
        BtnOkText ,
        CaptionRampArrowSettings ,
        LbArrowAngleText ,
        LbArrowSizeText ,
        LbCombineMultipleArrowsText ,
        LbExtentionToBoundaryText ,
        LbLineTypeText ,
        LbShowArrowsBeforeLandingText ,
        MsgCaptionMessage ,
        MsgInputCorrectValueText ,
        TransactCreateDetailLineText ,
        TransactSaveSettingsText ,
    }
}
