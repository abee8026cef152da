using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.NewLoggerNS.EnvStepNS;
using ResultingSurfaceIoC.Entities.NewLoggerNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The mesh of a topography element as triangles.
/// </summary>
/// <summary>
/// The surface finder for topography surfaces: the finder that LineResolver hands topography to.
/// </summary>
internal interface ISurfaceSource : INeighborFinder
{
}
