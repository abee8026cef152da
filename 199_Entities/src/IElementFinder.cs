using System.Collections.Generic;
using Autodesk.Revit.DB;

internal interface IElementFinder
{
    /// <summary>
    /// Attaches mix schedule info to an element.
    /// </summary>
    void Annotate(Element element, MixScheduleInfo info);

    IList<Element> FindByName(Document doc, string name);

    ElementFilter BuildFilter();
}
