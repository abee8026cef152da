/*
 * Turns one 3D segment into a single coloured line for DirectContext3D drawing, giving both end
 * vertices the same colour and tagging the line with a category.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;
using CGALDotNetGeometry.Shapes;
using System.Collections.Generic;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS.TriangulationTopoElementNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.VisualisationManagerNS
{
    internal class IsogypsInstance
    {
        /// <summary>
        /// The array always has two slots: the constructor puts end point A in slot 0 and end point
        /// B in slot 1.
        /// </summary>
        public IList<VertexPositionColored> Vertices { get; } 
            = new VertexPositionColored[2];

        /// <summary>
        /// The index pair (0, 1) joins the two vertices into one line.
        /// </summary>
        public IndexLine Index { get; } = new IndexLine(0, 1);
        public BuiltInCategory Category { get; }
        public IsogypsInstance(
            Segment3d line, BuiltInCategory isogypsDataCategory,
            ColorWithTransparency colorWithTransparency)
        {
            Vertices[0] = new VertexPositionColored(
                line.A.ToXYZ(), colorWithTransparency);
            Vertices[1] = new VertexPositionColored(
                line.B.ToXYZ(), colorWithTransparency);
            Category = isogypsDataCategory;
        }
    }
}
