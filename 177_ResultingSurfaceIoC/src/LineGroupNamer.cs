/*
 * For each surface loop, turns its lines into document elements through GeometryHelpers and names
 * the first created element with the loop's material id, written as a string.
 */
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Utils;
using System.Collections.Generic;
using System.Linq;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class LineGroupNamer : IVisibilityController
{
    public LineGroupNamer()
    {

    }
    public void SetVisibility(Document doc, IList<SurfaceLoop> faces, bool infiniteProtectionFamily = false)
    {
        foreach (var face in faces)
        {
            var lines = face.GetLines().Cast<IRevitLine>().ToList();
            // First() throws if no element comes back, which stops the loop for all later faces.
            var walls = new GeometryHelpers().CreateLineElements(doc, lines, false).First();
            walls.Name = face.GetMaterialId().ToString();
        }
    }
}
