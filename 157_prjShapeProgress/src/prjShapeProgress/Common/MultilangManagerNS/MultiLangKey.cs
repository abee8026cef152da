namespace prjShapeProgress.Common.MultilangManagerNS
{
    /// <summary>
    /// The texts of the progress window; the name of a key is its name in the language file.
    /// </summary>
    public enum MultiLangKey
    {
        ID_0000,
        ID_0016,
        ID_0025,
        ID_0026,
        ID_0027,
        ID_0032,
        ID_0033,
        ID_0034,
        ID_0037,
    }
}
