/*
 * Turns one 3D segment into a two-vertex line for Revit's DirectContext3D. Both ends get the same
 * colour, and the line is tagged with a Revit category.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;
using CGALDotNetGeometry.Shapes;
using System.Collections.Generic;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS.TriangulationTopoElementNS;

#nullable disable
namespace UltimateTopographyEditTool.Entities.CommonToolsNS.VisualisationManagerNS;

internal class IsogypsInstance
{
  public BuiltInCategory Category { get; }

  /// <summary>
  /// This is a fixed-size array of two slots, so adding or removing vertices throws. The
  /// constructor fills both slots, and Index refers to them as 0 and 1.
  /// </summary>
  public IList<VertexPositionColored> Vertices { get; } = (IList<VertexPositionColored>) new VertexPositionColored[2];

  public IndexLine Index { get; } = new IndexLine(0, 1);

  public IsogypsInstance(
    Segment3d line,
    BuiltInCategory isogypsDataCategory,
    ColorWithTransparency colorWithTransparency)
  {
    this.Vertices[0] = new VertexPositionColored(line.A.ToXYZ(), colorWithTransparency);
    this.Category = isogypsDataCategory;
    this.Vertices[1] = new VertexPositionColored(line.B.ToXYZ(), colorWithTransparency);
  }
}
