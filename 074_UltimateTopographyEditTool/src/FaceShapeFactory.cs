/*
 * Builds one Revit mesh from a list of tessellated faces and skips null entries. It returns the
 * first built object, or null when the builder produces nothing.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal static class FaceShapeFactory
{
    internal static GeometryObject CreateShape(List<TessellatedFace> faces)
    {
        var su = new TessellatedShapeBuilder();
        faces = faces.Where(iTf => iTf != null).ToList();
        su.OpenConnectedFaceSet(true);
        faces.ForEach(iTf => su.AddFace(iTf));
        su.CloseConnectedFaceSet();
        su.Target = TessellatedShapeBuilderTarget.Mesh;
        su.Fallback = TessellatedShapeBuilderFallback.Abort;
        su.Build();
        var res = su.GetBuildResult();
        // With Abort as the fallback, a failed build leaves no objects, so callers get null
        // instead of partial geometry.
        if (res.AreObjectsAvailable == false)
        {
            return null;
        }
        else
        {
            return res.GetGeometricalObjects().First();
        }
    }
}
