/*
 * Name provider with a fixed id, whose name and description are the translated invalid-sketch and
 * quit-sketching messages.
 */
using System;
using CurveDrawerNS.Entities.MultilangManagerNS;

internal sealed class MessageKeyBinder : NameProviderBase
{
    public MessageKeyBinder()
    {
        id = new Guid("00000000-0000-0000-0000-000000000002");
        name = MultilangManager.Translate(MultiLangKey.MsgSketchIsInvalid);
        description = MultilangManager.Translate(MultiLangKey.MsgQuitSketching);
    }
}
