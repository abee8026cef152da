using System.Collections.Generic;
using Autodesk.Revit.DB;

/// <summary>
/// Keeps points and lines in a file between sessions.
/// </summary>
internal interface GeometryStoreBase
{
    void SaveToFile(string fileName, IList<XYZ> points);

    IList<XYZ> ReadFromFile(string fileName);

    void SaveToFile(string fileName, IList<Line> lines);

    IList<Line> ReadLinesFromFile(string fileName);
}
