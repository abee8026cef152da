/*
 * Contract that returns one double measurement for a Revit element.
 */
using Autodesk.Revit.DB;

internal interface IElementMeasurer
{
    double Measure(Element element);
}
