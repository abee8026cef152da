using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Takes no input, so the returned ids come from the implementation's own state.
/// </summary>
internal interface IElementIdProvider2
{
    IList<ElementId> GetElementIds();
}
