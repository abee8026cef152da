using Autodesk.Revit.DB;

using ResultingSurfaceIoC.Entities.LineNS;

using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

using System.Collections.Generic;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface ITriangleExporter
{
    /// <summary>
    /// Export is overloaded by argument type; most overloads take path first.
    /// </summary>
    void Export(string path, IList<ITriangle> triangles);

    void Export(string path, IList<List<IRevitLine>> lineGroups);

    IList<List<IRevitLine>> LoadLineGroups();

    void Export(string path, ITriangle triangle);

    void Export(string path, IList<IRevitLine> lines);

    /// <summary>
    /// index selects which saved line list to load.
    /// </summary>
    IList<IRevitLine> LoadLines(int index);

    void Export(string path, IList<XYZ> points);

    /// <summary>
    /// The two numeric overloads take path last, unlike the rest.
    /// </summary>
    void Export(IList<double> values, string path);

    void Export(IList<int> values, string path);
}
