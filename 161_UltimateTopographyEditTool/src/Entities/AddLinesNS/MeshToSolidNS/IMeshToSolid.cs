/*
 * Declares converting a Revit Mesh into a list of GeometryObject results.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.MeshToSolidNS
{
    internal interface IMeshToSolid
    {
        IList<GeometryObject> Convert(Mesh mesh);
    }
}
