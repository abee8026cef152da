using Autodesk.Revit.DB;
using System.Collections.Generic;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names


/// <summary>
/// Saves a point set in a document and loads it back, so picked points outlast a single command.
/// </summary>
internal interface IPointStore
{
    void SavePoints(Document doc, IList<XYZ> points);
    IList<XYZ> LoadPoints(Document doc);
}
