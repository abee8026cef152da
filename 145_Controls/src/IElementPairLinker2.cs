using Autodesk.Revit.DB;

internal interface IElementPairLinker2
{
    /// <summary>
    /// Links the two elements passed in.
    /// </summary>
    void LinkPair(Element p0, Element p1);
}
