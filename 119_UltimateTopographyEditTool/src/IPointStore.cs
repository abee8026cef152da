using Autodesk.Revit.DB;
using System.Collections.Generic;


/// <summary>
/// Saves a point set in a document and loads it back, so picked points outlast a single command.
/// </summary>
internal interface IPointStore
{
    void SavePoints(Document doc, IList<XYZ> points);
    IList<XYZ> LoadPoints(Document doc);
}
