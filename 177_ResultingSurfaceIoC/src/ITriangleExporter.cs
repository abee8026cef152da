using Autodesk.Revit.DB;

using ResultingSurfaceIoC.Entities.LineNS;

using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

using System.Collections.Generic;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface ITriangleExporter
{
    void WriteTriangles(string path, IList<ITriangle> triangles);
    void WriteLines(string path, IList<List<IRevitLine>> lineGroups);
    IList<List<IRevitLine>> ReadLines();
    void WriteTriangleInFile(string path, ITriangle triangle);
    void WriteLinesInFile(string path, IList<IRevitLine> lines);
    /// <summary>
    /// index selects which saved line list to load.
    /// </summary>
    IList<IRevitLine> ReadLineFromFile(int index);
    void WritePoints(string path, IList<XYZ> points);
    /// <summary>
    /// The two numeric writers take path last, unlike the rest.
    /// </summary>
    void WriteDoubles(IList<double> values, string path);
    void WriteIntegers(IList<int> values, string path);
}
