/*
 * Holds one segment as two vertex positions, the index pair that joins them, and a category, using
 * the DirectContext3D vertex and index types.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;
using CGALDotNetGeometry.Shapes;
using System.Collections.Generic;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class DirectSegmentGraphic
{
    private readonly BuiltInCategory bic;
    /// <summary>
    /// A fixed two-slot array: the constructor puts the segment's A end in slot 0 and its B end in
    /// slot 1, matching the 0-1 index line.
    /// </summary>
    private readonly IList<VertexPosition> vpCol = new VertexPosition[2];
    private readonly IndexLine ididex = new IndexLine(0, 1);

    public DirectSegmentGraphic(Segment3d seg3d, BuiltInCategory builtInCategory)
    {
        this.GetVertices()[0] = new VertexPosition(seg3d.A.ToXYZ());
        this.GetVertices()[1] = new VertexPosition(seg3d.B.ToXYZ());
        this.bic = builtInCategory;
    }

    public IList<VertexPosition> GetVertices()
    {
        return this.vpCol;
    }

    public IndexLine GetIndexLine()
    {
        return this.ididex;
    }

    public BuiltInCategory GetCategory()
    {
        return this.bic;
    }
}
