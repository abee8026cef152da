using System.Collections.Generic;
using Autodesk.Revit.DB.Architecture;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Converts a topography surface into triangles.
/// </summary>
internal interface ITopographyConverter
{
    IList<ITriangle> ConvertTopography(TopographySurface surface);
}
