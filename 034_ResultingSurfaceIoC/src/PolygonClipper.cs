namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Clipper2Lib;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

internal sealed partial class PolygonClipper : LineBuilderBase
{
    private readonly GeometryTool _geometryTool;
    private PathsD _clipPaths;
    private readonly Document _document;

    public PolygonClipper(Document document, IList<IList<EnvPoint>> polygons, GeometryTool geometryTool)
    {
        _document = document;
        _geometryTool = geometryTool;
        // Each polygon becomes one Clipper2 PathD. Together they form the clip set used for every
        // later operation.
        var paths = polygons.Select(ToPathD).ToList();
        _clipPaths = new PathsD(paths);
    }
}
