/*
 * Maps each MultiLangKey the tool uses to a display text read from ResourceStrings by its numeric
 * id.
 */
using System.Collections.Generic;
using AlignToSurface.Entities.MultilangManagerNS;

internal sealed partial class MultilangManager : IMultiLangTranslator
{
    private MultiLan multiLan;

    /// <summary>
    /// The field initializer runs for each new instance, so every text is fetched once, when the
    /// manager is constructed, even if it is never shown. A key missing from this table has no
    /// entry in the dictionary.
    /// </summary>
    private Dictionary<MultiLangKey, string> texts = new Dictionary<MultiLangKey, string>
    {
        { MultiLangKey.FilterSelectElementsToAlign, ResourceStrings.Get(1072507859) },
        { MultiLangKey.TransactAlignToSurface, ResourceStrings.Get(1072507848) },
        { MultiLangKey.FilterSelectHostElements, ResourceStrings.Get(1072507900) },
        { MultiLangKey.MsgNotAllElementsFoundHost, ResourceStrings.Get(1072507801) },
        { MultiLangKey.NoText, ResourceStrings.Get(1072507467) },
        { MultiLangKey.CaptionAlignToSurface, ResourceStrings.Get(1072507458) },
        { MultiLangKey.LbSurfaceElemetSelected, ResourceStrings.Get(1072507499) },
        { MultiLangKey.LbOffsetFromSurface, ResourceStrings.Get(1072507401) },
        { MultiLangKey.LbFindMyHost, ResourceStrings.Get(1072507415) },
        { MultiLangKey.BtnOk, ResourceStrings.Get(1072507428) },
        { MultiLangKey.BtnCancel, ResourceStrings.Get(1072507443) }
    };
}
