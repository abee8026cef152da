/*
 * Builds geometry from tessellated faces with Revit's TessellatedShapeBuilder as one connected
 * face set, targets a Solid with salvage fallback, and returns the first built object or null.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace NordeZa.InnerToolsNS
{
  internal static class GeometryCreationTools
  {
    internal static GeometryObject GeometryObjectFromFaces(List<TessellatedFace> facesList)
    {
      var faceSetBuilder = new TessellatedShapeBuilder();
      // Null entries are removed before any face is added to the builder.
      facesList = facesList.Where(x => x != null).ToList();
      faceSetBuilder.OpenConnectedFaceSet(true);
      facesList.ForEach(x => { faceSetBuilder.AddFace(x); });
      faceSetBuilder.CloseConnectedFaceSet();
      faceSetBuilder.Target = TessellatedShapeBuilderTarget.Solid;
      // Salvage fallback lets the build produce output that is not a Solid, which is why callers
      // test the result with "is Solid".
      faceSetBuilder.Fallback = TessellatedShapeBuilderFallback.Salvage;
      faceSetBuilder.Build();
      var builderResult = faceSetBuilder.GetBuildResult();
      // Returns null when the build produced nothing; otherwise only the first of the built
      // objects is kept.
      if (!builderResult.AreObjectsAvailable) return null;
      var geoObjs = builderResult.GetGeometricalObjects();
      return geoObjs.First();
    }
  }
}
