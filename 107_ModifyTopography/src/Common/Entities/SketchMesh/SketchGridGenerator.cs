/*
 * Builds a square grid of Revit lines and sample points that covers a bounding box in plan, and
 * can rotate that grid about its center. The base class holds the grid state and the rotation, and
 * the subclass constructor fills that state. Lines are stored three ways: vertical, horizontal,
 * and the combined GridLines list. Vertices holds points sampled along the vertical lines only.
 * Center and BoundingBoxXYZ must be set, as the constructor does, before Rotate is called.
 */
using Autodesk.Revit.DB;
using ModifyTopography.Extensions;
using System.Collections.Generic;
using System.Linq;
using System;
using Autodesk.Revit.DB.Structure;

namespace ModifyTopography.Common.Entities.SketchMesh
{
    class SketchGridGenerator
    {
        public BoundingBoxXYZ BoundingBoxXYZ = null;
        public List<XYZ> Vertices = new List<XYZ>();
        public List<Line> GridLines = new List<Line>();
        public List<Line> HorizontalLines = new List<Line>();
        public List<Line> VerticalLines = new List<Line>();

        public double Elevation = 0;
        public int NumCellsHorizontal = 0;
        public int NumCellsVertical = 0;
        public double CellLength = 0;
        public double CellWidth = 0;
        public XYZ LengthDirection = XYZ.BasisX;
        public XYZ WidthDirection = XYZ.BasisY;
        public XYZ Center = null;


        /// <summary>
        /// Rotates every line, vertex and the two direction vectors by angle radians about a
        /// vertical axis through Center. The box's Transform is replaced rather than composed, so
        /// after two calls it holds only the last rotation, while the lines and points have been
        /// rotated twice.
        /// </summary>
        public void Rotate(double angle)
        {
            Transform rotationTransform = Transform.CreateRotationAtPoint(XYZ.BasisZ, angle, Center);
            BoundingBoxXYZ.Transform = rotationTransform;

            HorizontalLines = HorizontalLines.Select(x => x.CreateTransformed(rotationTransform)).Cast<Line>().ToList();
            VerticalLines = VerticalLines.Select(x => x.CreateTransformed(rotationTransform)).Cast<Line>().ToList();
            GridLines = GridLines.Select(x => x.CreateTransformed(rotationTransform)).Cast<Line>().ToList();
            // This reads the transform assigned just above, so the vertices get the same rotation
            // as the lines.
            Vertices = Vertices.Select(x => BoundingBoxXYZ.Transform.OfPoint(x)).ToList();

            LengthDirection = rotationTransform.OfVector(LengthDirection);
            WidthDirection = rotationTransform.OfVector(WidthDirection);
        }
    }


    /// <summary>
    /// The grid always spans a square larger than the box's plan diagonal, so it still covers the
    /// box after any rotation about Center.
    /// </summary>
    class BoundingBoxGridGenerator : SketchGridGenerator
    {
        public BoundingBoxGridGenerator(BoundingBoxXYZ bbox, double cellWidth, double cellLength, double elevation)
        {
            CellWidth = cellWidth;
            CellLength = cellLength;
            Elevation = elevation;

            double minZ = bbox.Min.Z;
            double maxZ = bbox.Max.Z;
            // Example: Min (0,0), Max (3,4) gives a distance of 5 after Flat(0), so side is 6 and
            // Center is (1.5,2), which puts leftBottom at (-1.5,-1).
            double side = bbox.Min.Flat(0).DistanceTo(bbox.Max.Flat(0)) + 1;
            Center = (bbox.Min + bbox.Max) / 2;

            XYZ leftBottom = Center + XYZ.BasisX.Negate() * side / 2 + XYZ.BasisY.Negate() * side / 2;
            XYZ leftTop = Center + XYZ.BasisX.Negate() * side / 2 + XYZ.BasisY * side / 2;
            XYZ rightTop = Center + XYZ.BasisX * side / 2 + XYZ.BasisY * side / 2;
            XYZ rightBottom = Center + XYZ.BasisX * side / 2 + XYZ.BasisY.Negate() * side / 2;

            // The box passed in is the same object that is stored and resized here, so the
            // caller's box changes too.
            BoundingBoxXYZ = bbox;
            // The box grows to the square in plan and gains one unit below its lowest and above
            // its highest Z.
            BoundingBoxXYZ.Min = leftBottom.Flat(minZ) - XYZ.BasisZ;
            BoundingBoxXYZ.Max = rightTop.Flat(maxZ) + XYZ.BasisZ;

            double rangeX = leftTop.DistanceTo(leftBottom);
            double rangeY = rightBottom.DistanceTo(leftBottom);
            // The square has equal sides, so rangeX and rangeY both equal side. With side 6 and
            // cellLength 2, cellsX is 3, and the inclusive loop draws 4 lines at offsets 0, 2, 4
            // and 6.
            int cellsX = (int)Math.Ceiling(rangeX / cellLength);
            int cellsY = (int)Math.Ceiling(rangeY / cellWidth);
            double currentX = 0;

            for (int u = 0; u <= cellsX; u++)
            {
                // Lines sit at Elevation, not at the box's Z range.
                XYZ startPoint = new XYZ(leftBottom.X + currentX, leftBottom.Y, Elevation);
                XYZ endPoint = startPoint + XYZ.BasisY * side;
                Line verticalLine = Line.CreateBound(startPoint, endPoint);
                VerticalLines.Add(verticalLine);
                GridLines.Add(verticalLine);

                List<XYZ> points = new List<XYZ>();

                // With the non-normalized parameter of a bound line, the parameter runs from 0 to
                // the line length. A line of length 6 with CellWidth 2 yields points at 0, 2, 4
                // and 6.
                for (double param = 0; param <= verticalLine.Length; param += CellWidth)
                    points.Add(verticalLine.Evaluate(param, false));

                Vertices.AddRange(points);
                // Vertical lines step by CellLength and their count uses CellLength; horizontal
                // lines use CellWidth for both.
                currentX += CellLength;
            }

            double currentY = 0;

            for (int u = 0; u <= cellsY; u++)
            {
                XYZ startPoint = new XYZ(leftBottom.X, leftBottom.Y + currentY, Elevation);
                XYZ endPoint = startPoint + XYZ.BasisX * side;
                Line horizontalLine = Line.CreateBound(startPoint, endPoint);
                HorizontalLines.Add(horizontalLine);
                GridLines.Add(horizontalLine);
                currentY += CellWidth;
            }
        }
    }
}
