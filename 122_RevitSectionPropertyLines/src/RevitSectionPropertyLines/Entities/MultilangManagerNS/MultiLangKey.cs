namespace RevitSectionPropertyLines.Entities.MultilangManagerNS
{
    /// <summary>
    /// The keys of the tool's texts, looked up by name in MultiLang.ini.
    /// </summary>
    public enum MultiLangKey
    {
        TransactCreatePropertyLinesSection
    }
}
