using Autodesk.Revit.DB;

/// <summary>
/// Whether an element can still be worked on.
/// </summary>
internal static class ElementExtensions
{
    /// <summary>The element is there and still in its document.</summary>
    public static bool IsValidElement(this Element element) => element != null && element.IsValidObject;
}
