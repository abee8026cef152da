/*
 * Lists a mesh triangle's three vertices in index order 0, 1, 2.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PluginLib.Extensions
{
    public static class MeshTriangleExt
    {
        public static List<XYZ> ToList(this MeshTriangle tr) =>
            new List<XYZ>() {tr.get_Vertex(0), tr.get_Vertex(1), tr.get_Vertex(2)};
    }
}
