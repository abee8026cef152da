using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;

internal interface ITextResolver
{
    /// <summary>
    /// Looks up text by a key.
    /// </summary>
    string ResolveText(MultiLangKey p0);
}
