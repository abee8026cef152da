/*
 * Chooses the triangulation chain link for a contour method. EnvContour gives a SurfaceCollection
 * using the triangulation service, Clipper gives a PolygonDifference using the geometry helper,
 * and any other value throws ArgumentOutOfRangeException.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class TriangulatorFactory(
    ITriangulationService triangulationService,
    GeometryHelper geometryHelper)
{
    public IChainLink CreateTriangulator(Document doc, IList<IList<EnvPoint>> contours, ContourTool meshMethod)
    {
        // Each call builds a new link bound to the given document and contours.
        return meshMethod switch
        {
            ContourTool.EnvContour => new SurfaceCollection(doc, contours, triangulationService),
            ContourTool.Clipper => new PolygonDifference(doc, contours, geometryHelper),
            _ => throw new ArgumentOutOfRangeException(nameof(meshMethod), meshMethod, null)
        };
    }
}
