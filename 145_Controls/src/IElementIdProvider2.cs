using Autodesk.Revit.DB;

/// <summary>
/// Takes no input, so the returned ids come from the implementation's own state.
/// </summary>
internal interface IElementIdProvider2
{
    IList<ElementId> GetElementIds();
}
