using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

internal interface IPointFactory
{
    IProfilePoint CreatePoint(Document doc, XYZ point, bool isSketchPoint);
}
