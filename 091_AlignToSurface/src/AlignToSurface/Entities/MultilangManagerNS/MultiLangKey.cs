namespace AlignToSurface.Entities.MultilangManagerNS
{
    /// <summary>
    /// The texts of the tool's user interface.
    /// </summary>
    public enum MultiLangKey
    {
        FilterSelectElementsToAlign,
        TransactAlignToSurface,
        FilterSelectHostElements,
        MsgNotAllElementsFoundHost,
        NoText,
        CaptionAlignToSurface,
        LbSurfaceElemetSelected,
        LbOffsetFromSurface,
        LbFindMyHost,
        BtnOk,
        BtnCancel,
        ErrorMessageTitle
    }
}
