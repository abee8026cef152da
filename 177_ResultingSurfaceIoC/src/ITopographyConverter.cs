using System.Collections.Generic;
using Autodesk.Revit.DB.Architecture;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

/// <summary>
/// Converts a topography surface into triangles.
/// </summary>
internal interface ITopographyConverter
{
    IList<ITriangle> ConvertTopography(TopographySurface surface);
}
