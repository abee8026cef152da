using Autodesk.Revit.DB;

using System.Collections.Generic;
using System.Linq;

namespace UltimateTopographyEditTool.Common.GeometryCreationToolsNS;

/// <summary>
/// Class with helper methods for Revit geometry
/// </summary>
internal static class GeometryCreationTools
{
    /// <summary>
    /// Lines shorter than this (the host's short-curve tolerance, in feet) cannot be built.
    /// </summary>
    internal const double DistinguishingLinesTolerance = 0.00256026455729167;

    #region Other

    /// <summary>
    /// Builds one geometry object from the faces as a single connected face set; returns null when
    /// the builder produces nothing.
    /// </summary>
    internal static GeometryObject GeometryObjectFromFaces(List<TessellatedFace> facesList)
    {
        // Null faces are dropped first so AddFace never receives one.
        facesList = facesList.Where(x => x != null).ToList();

        TessellatedShapeBuilderResult builderResults = null;
        TessellatedShapeBuilder builder = new();

        builder.OpenConnectedFaceSet(true);
        facesList.ForEach(x => builder.AddFace(x));
        builder.CloseConnectedFaceSet();
        builder.Target = TessellatedShapeBuilderTarget.AnyGeometry;
        // If a solid cannot be formed, the builder falls back to a mesh, so the result may be a
        // Mesh rather than a Solid.
        builder.Fallback = TessellatedShapeBuilderFallback.Mesh;
        builder.Build();
        builderResults = builder.GetBuildResult();

        if (builderResults.AreObjectsAvailable is false)
            return null;

        // Only the first built object is returned; any others are discarded.
        return builderResults.GetGeometricalObjects().First();
    }
    #endregion
}
