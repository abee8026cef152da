/*
 * Declares triangulating a list of curves in a Document into one Revit Mesh.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ContourTriangulatorNS
{
    internal interface IContourTriangulator
    {
        Mesh Triangulate(Document doc, IList<Curve> curves);
    }
}
