using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal interface IElementFinder
{
    /// <summary>
    /// Stores the mix record on an element.
    /// </summary>
    void Save(Element element, MixRecord info);

    IList<Element> FindElements(Document doc, string name);

    ElementFilter GetFilter();

    MixRecord Load(Element element);
}
