using Autodesk.Revit.DB;
using System;

internal interface IElementLinker2
{
    /// <summary>
    /// The third argument is a nullable integer and may be absent.
    /// </summary>
    void LinkElements(Element p0, Element p1, Int32? p2);
}
