/*
 * Cuts a Revit mesh down to the area inside given border lines. The mesh is converted to
 * triangles, all border lines are flattened into one list of EnvLines, the triangulation service's
 * HealSourceTree does the cut, and the resulting triangle lists are flattened and converted back
 * into a mesh. The document is stored and the counters are reset before any geometry work. The
 * static GlobalTolerance values are also set on every call, so each run starts from the same
 * settings.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.PublicClassesNS.MeshCutterNS;
using ResultingSurfaceIoC.Services.Common;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class MeshCutter : IMeshCutter
{
    private readonly IMeshConverter _meshConverter;
    private readonly ITriangulationService _triangulationService;
    private readonly ICounterService _counterService;
    private Document _document;

    public MeshCutter(IMeshConverter meshConverter, ITriangulationService triangulationService, ICounterService counterService)
    {
        _meshConverter = meshConverter;
        _triangulationService = triangulationService;
        _counterService = counterService;
    }

    public Mesh GetMeshInsideBorders(Document document, Mesh mesh, IList<IList<Line>> borders, int numberOfIterations)
    {
        SetDocument(document);
        _counterService.ResetCounters();
        // GlobalTolerance is static, so these values hold for all code that reads it until
        // something changes them again.
        GlobalTolerance.Value = 1e-10;
        GlobalTolerance.MinLineLength = 1e-10;
        GlobalTolerance.Flag = false;
        GlobalTolerance.RevitMinLineLength = 0.0032808398950131233;

        var triangles = ToTriangles(mesh);
        var lines = ToEnvLines(borders);
        // The same triangle list is passed twice, and the three flags are passed as they stand.
        var cutTriangles = _triangulationService.HealSourceTree(_document, triangles, lines, triangles, true, false, false);

        // HealSourceTree returns a list of triangle lists, which are merged into one list;
        // numberOfIterations goes to the converter unchanged.
        return _meshConverter.Convert(document, cutTriangles.SelectMany(list => list).ToList(), numberOfIterations);
    }

    private void SetDocument(Document document)
    {
        _document = document;
    }

    private IList<EnvLine> ToEnvLines(IList<IList<Line>> borders)
    {
        // Borders are flattened in order, and which loop a line came from is not kept.
        return borders
            .SelectMany(border => border)
            .Select(line => ToEnvLine(line))
            .ToList();
    }

    private EnvLine ToEnvLine(Line line)
    {
        return new EnvLine(line.GetEndPoint(0).ToEnvPoint(), line.GetEndPoint(1).ToEnvPoint());
    }

    private IList<ITriangle> ToTriangles(Mesh mesh)
    {
        return _meshConverter.Convert(mesh);
    }
}
