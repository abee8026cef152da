/*
 * Sets a fixed Guid identity and two localized sketch messages when the object is created.
 */
using System;
using CurveDrawerNS.Entities.MultilangManagerNS;

internal sealed class MessageKeyHolder : CurveNameProvider
{
    public MessageKeyHolder()
    {
        // new Guid throws FormatException if the decoded text is not in Guid format.
        Id = new Guid(ResourceDecoder.GetString(-359533132));
        InvalidMessage = MessageLookup.GetText(MultiLangKey.MsgSketchIsInvalid);
        QuitMessage = MessageLookup.GetText(MultiLangKey.MsgQuitSketching);
    }
}
