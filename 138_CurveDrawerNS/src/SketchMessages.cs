using System;
using CurveDrawerNS.Entities.MultilangManagerNS;

/// <summary>
/// Provides the identifier and localized messages shown while sketching.
/// </summary>
internal sealed class SketchMessages : CurveNameProvider
{
    /// <summary>
    /// Initializes a new instance of the SketchMessages class.
    /// </summary>
    public SketchMessages()
    {
        // The identifier is parsed as a Guid, so the decoded string must be in Guid format or
        // construction throws.
        Id = new Guid(ResourceDecoder.GetString(-359533286));
        // Messages come from the localization lookup, so they follow the current language.
        EmptySketchMessage = MessageLookup.GetMessage(MultiLangKey.MsgSketchIsEmpty);
        QuitSketchMessage = MessageLookup.GetMessage(MultiLangKey.MsgQuitSketching);
    }
}
