using Autodesk.Revit.DB;

internal interface IColorResolver
{
    /// <summary>
    /// Takes three element ids after the document.
    /// </summary>
    Color ResolveColor(Document p0, ElementId p1, ElementId p2, ElementId p3);
}
