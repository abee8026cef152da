using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IPointFactory
{
    IProfilePoint CreatePoint(Document doc, XYZ point, bool isSketchPoint);
}
