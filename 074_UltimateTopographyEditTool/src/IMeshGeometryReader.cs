using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MeshToSolidCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoSimplifierNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on MeshSimplifier, its implementation.
/// </summary>
internal interface IMeshGeometryReader
{
    IList<GeometryObject> Convert(Mesh freeFormMesh);
}
