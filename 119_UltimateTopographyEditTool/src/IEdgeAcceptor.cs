using Autodesk.Revit.DB;
using System.Linq;
using SurfaceKind = UltimateTopographyEditTool.Common.EnumsNS.TopoElemType;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on FaceLimitValidator, its implementation.
/// </summary>
internal interface IEdgeAcceptor
{
}
