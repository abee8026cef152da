/*
 * Contract computing one double-valued measure for a Revit element.
 */
using Autodesk.Revit.DB;

internal interface IElementMeasurer
{
    double MeasureElement(Element element);
}
