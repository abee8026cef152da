using Autodesk.Revit.DB;

internal interface IElementSwapper
{
    /// <summary>
    /// Takes the two elements.
    /// </summary>
    void SwapElements(Element p0, Element p1);
}
