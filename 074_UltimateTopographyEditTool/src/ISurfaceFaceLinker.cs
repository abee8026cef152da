using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on FaceElevationSampler, its implementation.
/// </summary>
internal interface ISurfaceFaceLinker
{
    void LinkFacesToPoints( IList<ITopoPoint> points, IList<Face> topFaces);
}
