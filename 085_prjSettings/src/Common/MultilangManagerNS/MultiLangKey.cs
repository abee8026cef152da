namespace prjSettings.Common.MultilangManagerNS
{
    /// <summary>
    /// Keys of the texts that the line style window shows.
    /// </summary>
    public enum MultiLangKey
    {
        mlkCancel,
        mlkNew,
        mlkOk,
        mlkSelectLine,
        mlkSelectLineStyle,
        MPGroupFormTitle,
    }
}
