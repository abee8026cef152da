using Autodesk.Revit.DB;

/// <summary>
/// The alignment creator's shared state: the element that posted warnings point at.
/// </summary>
internal static class AlignmentFlags
{
    public static Element SelectedElement;
}
