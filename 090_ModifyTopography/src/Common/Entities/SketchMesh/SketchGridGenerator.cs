/*
 * Holds a planar sketch grid filled in by a subclass, made of lines, sampled vertices, cell sizes,
 * two directions and a centre, and rotates all of it about a vertical axis through Center.
 */
using Autodesk.Revit.DB;
using ModifyTopography.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace ModifyTopography.Common.Entities.SketchMesh
{
    internal class SketchGridGenerator
    {
        public BoundingBoxXYZ BoundingBoxXYZ = null;
        public List<XYZ> Vertices = new List<XYZ>();
        public List<Line> GridLines = new List<Line>();
        public List<Line> HorizontalLines = new List<Line>();
        public List<Line> VerticalLines = new List<Line>();
        public double Elevation = 0;
        public int NumCellsHorizontal = 0; //Number of cells along length of grid
        public int NumCellsVertical = 0; // Number of cells along width direction
        public double CellLength = 0; // Length of each cell in the grid
        public double CellWidth = 0; // width of each cell in the grid
        public XYZ LengthDirection = XYZ.BasisX;
        public XYZ WidthDirection = XYZ.BasisY;
        public XYZ Center = null;

        /// <summary>
        /// Needs Center and BoundingBoxXYZ to be set first, as the subclass constructor does. The
        /// rotation becomes the box's Transform and replaces any earlier one, while the lines and
        /// vertices are replaced by rotated copies and both direction vectors are rotated.
        /// </summary>
        public void Rotate(double angle)
        {
            var rotationTransform = Transform.CreateRotationAtPoint(XYZ.BasisZ, angle, this.Center);
            this.BoundingBoxXYZ.Transform = rotationTransform;
            this.HorizontalLines = this.HorizontalLines.Select(x => x.CreateTransformed(rotationTransform)).Cast<Line>().ToList();
            this.VerticalLines = this.VerticalLines.Select(x => x.CreateTransformed(rotationTransform)).Cast<Line>().ToList();
            this.GridLines = this.GridLines.Select(x => x.CreateTransformed(rotationTransform)).Cast<Line>().ToList();
            // Reads the Transform assigned above, so this line must stay after that assignment.
            this.Vertices = this.Vertices.Select(x => this.BoundingBoxXYZ.Transform.OfPoint(x)).ToList();



            this.LengthDirection = rotationTransform.OfVector(this.LengthDirection);
            this.WidthDirection = rotationTransform.OfVector(this.WidthDirection);
        }
    }
}
