using Autodesk.Revit.DB;
using System;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IElementLinker2
{
    /// <summary>
    /// The third argument is a nullable integer and may be absent.
    /// </summary>
    void LinkElements(Element p0, Element p1, Int32? p2);
}
