/*
 * Enumerates the keys of user-facing texts: a ramp selection filter prompt, message texts and one
 * caption, and two transaction names.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System.Runtime.CompilerServices;

namespace RampArrow.Common.MultilangManagerNS
{
    public enum MultiLangKey
    {
        FilterSelectRampText,
        MsgMessageArrowInvisibleText,
        MsgMessageCiclicRampText, 
        MsgMessageCopyText,
        MsgMessageErrorText,
        MsgMessageExtendedArrowIsNotAllowedText,
        MsgMessageMoveCommonArrowText,
        MsgMessagePointIsOutCaptionText,
        MsgMessagePointIsOutText,
        TransactModifyAllText,
        TransactRampArrowText,
    }
}
