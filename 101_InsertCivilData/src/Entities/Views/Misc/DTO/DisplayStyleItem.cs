/*
 * Pairs a Revit DisplayStyle with a localized display name, looked up once in the constructor
 * through IMultiLangManager. Only Wireframe, HLR, ShadingWithEdges, FlatColors and
 * RealisticWithEdges get names. Any other style, or a blank translation, leaves IsValid false,
 * which lets callers filter out styles they cannot label.
 */
using Autodesk.Revit.DB;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.IoC;


namespace InsertCivilData.Entities.Views.Misc.DTO;

internal class DisplayStyleItem
{
    public DisplayStyleItem(DisplayStyle displayStyle)
    {
        DisplayStyle = displayStyle;
        // DisplayStyle must already be set here, because GetName switches on it.
        Name = GetName();
        IsValid = !string.IsNullOrWhiteSpace(Name);
    }

    public DisplayStyle DisplayStyle { get; }
    public string Name { get; }
    public bool IsValid { get; }

    private string GetName()
    {
        var multiLang = IoCContainer.ResolveMain<IMultiLangManager>();
        switch (DisplayStyle)
        {
            case DisplayStyle.Wireframe:
                return multiLang.GetValue(MultiLangKey.DisplayStyleWireframe);

            case DisplayStyle.HLR:
                return multiLang.GetValue(MultiLangKey.DisplayStyleHiddenLine);

            case DisplayStyle.ShadingWithEdges:
                return multiLang.GetValue(MultiLangKey.DisplayStyleShaded);

            case DisplayStyle.FlatColors:
                return multiLang.GetValue(MultiLangKey.DisplayStyleFlatColors);

            case DisplayStyle.RealisticWithEdges:
                return multiLang.GetValue(MultiLangKey.DisplayStyleRealistic);
                
            default:
                return string.Empty;
        }
    }
}
