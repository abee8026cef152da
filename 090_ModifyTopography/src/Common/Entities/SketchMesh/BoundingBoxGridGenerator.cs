/*
 * Lays out a square grid of lines at the given elevation over a bounding box, centred on the box
 * centre, with a side equal to the distance between the box corners plus one. Lines running along
 * Y are spaced CellLength apart in X, and each is sampled into Vertices every CellWidth. Lines
 * running along X are spaced CellWidth apart in Y and add no vertices. The passed box is kept as
 * BoundingBoxXYZ, and its Min and Max are overwritten in place.
 */
using Autodesk.Revit.DB;
using ModifyTopography.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Linq;

namespace ModifyTopography.Common.Entities.SketchMesh
{
    internal class BoundingBoxGridGenerator : SketchGridGenerator
    {
        public BoundingBoxGridGenerator(BoundingBoxXYZ bbox ,double cellWidth, double cellLength, double elevation)
        {
            CellWidth = cellWidth;
            CellLength = cellLength;
            Elevation = elevation;
            double minHeight = bbox.Min.Z;
            double maxHeight = bbox.Max.Z;
            // This one value is the square's side in both X and Y, so xLength and yLength below
            // both come out equal to it.
            double length = bbox.Min.Flat(0).DistanceTo(bbox.Max.Flat(0)) + 1;
            this.Center = (bbox.Min + bbox.Max) / 2;
            XYZ p1 = Center + XYZ.BasisX.Negate() * length / 2 + XYZ.BasisY.Negate() * length / 2,
                p2 = Center + XYZ.BasisX.Negate() * length / 2 + XYZ.BasisY * length / 2,
                p3 = Center + XYZ.BasisX * length / 2 + XYZ.BasisY * length / 2,
                p4 = Center + XYZ.BasisX * length / 2 + XYZ.BasisY.Negate() * length / 2;

            this.BoundingBoxXYZ = bbox;
            // Writes into the caller's box object, using corners p1 and p3 and padding one unit
            // below and above in Z.
            this.BoundingBoxXYZ.Min = p1.Flat(minHeight) - XYZ.BasisZ;
            this.BoundingBoxXYZ.Max = p3.Flat(maxHeight) + XYZ.BasisZ;
            double yLength = p2.DistanceTo(p1),
                xLength = p4.DistanceTo(p1);
            
            // Example: length 51 and cellLength 10 give ceil(5.1) = 6 steps, and the loop's <=
            // then makes seven lines at offsets 0 to 60, the last one past the square's edge.
            int iXsteps = (int)Math.Ceiling(xLength / cellLength);
            int iYsteps = (int)Math.Ceiling(yLength / cellWidth);

            
            double countX = 0;
            for (int i = 0; i <= iXsteps; i++)
            {
                XYZ a = new XYZ(p1.X + countX, p1.Y, Elevation);
                XYZ b = a + XYZ.BasisY * length;
                var line = Line.CreateBound(a, b);
                
                this.VerticalLines.Add(line);
                this.GridLines.Add(line);
                List<XYZ> vertices = new List<XYZ>();
                // Samples from parameter 0 in steps of CellWidth and stops at or before the end;
                // with length 51 and CellWidth 10 this gives six points, and the endpoint at 51 is
                // left out.
                for (double j = 0; j <= line.Length; j += this.CellWidth)
                {
                    vertices.Add(line.Evaluate(j, false));
                }
                this.Vertices.AddRange(vertices);
                // Vertical lines are spaced by CellLength, and their count also comes from
                // CellLength.
                countX += CellLength;
            }
            
            double countY = 0;
            for (int i = 0; i <= iYsteps; i++)
            {
                XYZ a = new XYZ(p1.X, p1.Y + countY, Elevation);
                XYZ b = a + XYZ.BasisX * length;
                var line = Line.CreateBound(a, b);
                
                this.HorizontalLines.Add(line);
                this.GridLines.Add(line);
                countY += CellWidth;
            }
        }
    }
}
