namespace TestExtractingScetchLines.Common.MultilangManagerNS
{
    /// <summary>
    /// Keys of the surface profile texts.
    /// </summary>
    public enum MultiLangKey
    {
        BT_CANCEL,
        BT_OK,
        NoValidTopo,
        ProfileLinesCreation,
        SelectTopo,
        Set_Offset,
    }
}
