using Autodesk.Revit.DB;

internal interface IElementStyler
{
    /// <summary>
    /// Takes the element and the line element as separate arguments.
    /// </summary>
    void StyleElement(Element p0, TopoLineElement p1);
}
