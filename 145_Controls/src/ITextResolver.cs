using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface ITextResolver
{
    /// <summary>
    /// Looks up text by a key.
    /// </summary>
    string ResolveText(MultiLangKey p0);
}
