using Autodesk.Revit.DB;
using ModifyTopography.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ModifyTopography.Geometry
{
   /// <summary>
   /// A collection of my own DIY geometry functions are shared here.
   /// </summary>
   internal static class GeometryFunctions
   {
      /// <summary>
      /// This method calculates the extrusion of a given curve into a direction given into a solid geometry.
      /// </summary>
      /// <param name="curve"> This is the base curve to be extruded. </param>
      /// <param name="extrusionDistance"> The total distance to extrude the given curve.</param>
      /// <param name="extrusionDirection"> This is the extrusion direction, the final face of the extrusion will be
      /// defined by adding this given vector to the initial curve's points.</param>
      public static Solid ExtrudingGeometryFromCurve
      (
         Curve curve,
         double extrusionDistance,
         XYZ extrusionDirection
      )
      {
         // ---------------------------------------------------------------------
         // Start to create a Nurbs curve from given curve
         // ---------------------------------------------------------------------
         Autodesk.Revit.DB.NurbSpline nurbSpline = null;

         // Every branch has to end in a NurbSpline, because the surface below is built from its
         // knots, degree and control points.
         if (curve is NurbSpline)
         {
            nurbSpline = (NurbSpline) curve;
         }
         else if (curve is HermiteSpline)
         {
            nurbSpline = NurbSpline.Create((HermiteSpline) curve);
         }
         else
         {
            // if geometry curve is not a nurb or a hermite spline, I tried to create a hermite through the curve 
            // tessellation
            try
            {
               // The tessellated points become a Hermite interpolation, which is then converted,
               // so lines and arcs come through this path too. A failure here leaves nurbSpline
               // null, and the method then returns null.
               HermiteSpline hermiteSpline = HermiteSpline.Create(curve.Tessellate(), false);
               nurbSpline = NurbSpline.Create(hermiteSpline);
            }
            catch
            {
               // if is not possible to tesselate, I do nothing
            }
         }

         // ---------------------------------------------------------------------
         // Return null solid if is not possible to create a geometry extrude from a curve, otherwise, create a 
         // extrusion geometry from it
         // --------------------------------------------------------------------- 
         if (nurbSpline == null) return null;

         // The extruded copy is the far edge of the surface. It is offset by the direction scaled
         // by the distance, so a non-unit direction lengthens the sweep.
         var nurbSplineExtruded = nurbSpline.CreateTransformed(Transform.CreateTranslation(extrusionDirection * 
            extrusionDistance));  
         // It's necessary to close the geometry, for this, I will create a two lines to closed the geometry, line1
         // joining the start points and line2 joining the end points
         var lineClosed1 = Line.CreateBound(nurbSpline.GetEndPoint(0), nurbSplineExtruded.GetEndPoint(0));
         // These two lines and the two splines make the four sides of the single face loop. The
         // start-to-start and end-to-end pairing has to match the co-edge order set further down.
         var lineClosed2 = Line.CreateBound(nurbSpline.GetEndPoint(1), nurbSplineExtruded.GetEndPoint(1));
         // ---------------------------------------------------------------------
         // Retrieve the quantity of base points from nurb spline to apply the necessary points to 
         // create BREPFace, counting with the extrusionHeight and span
         // ---------------------------------------------------------------------         
         var quantityInnerCurves = nurbSpline.Knots.Cast<double>().Count() - nurbSpline.Degree - 1;
         // For a clamped spline the knot count minus degree minus one equals the control point
         // count. The same count is used for the rows across the height, so the control net is
         // square. For example, 8 knots at degree 3 give 4 rows, each step being a third of the
         // distance.
         var elevationUpgrade = extrusionDistance / (quantityInnerCurves - 1);
         
         // ---------------------------------------------------------------------
         // Generate the X (span elements) and Y (equivalent to height descretization) points to BREPSurface
         // ---------------------------------------------------------------------                    
         var pointsBetweenCurveAndExtrusion = new List<List<XYZ>>();
         double currentOffset = 0;
         // The last row sits at the full distance, so the top row reaches nurbSplineExtruded
         // exactly.
         for (int i = 0; i < quantityInnerCurves; i++)
         {
            // currentOffset is a length, but it is multiplied by the raw direction. Only a unit
            // direction keeps the rows at the intended spacing.
            var surfacePointsNurbsSpline = nurbSpline.CtrlPoints.Select
               (x => x. Add(extrusionDirection * currentOffset)).ToList();
            pointsBetweenCurveAndExtrusion.Add(surfacePointsNurbsSpline);
            currentOffset += elevationUpgrade;
         }
         // After the transpose, each inner list holds one base control point across all heights,
         // which is the order in which the flattened list feeds the NURBS surface.
         pointsBetweenCurveAndExtrusion = pointsBetweenCurveAndExtrusion.Transpose();
         var surfacePointsToBrepSurface = pointsBetweenCurveAndExtrusion.SelectMany(x => x.ToList()).ToList();

         BRepBuilder myBuilder = new BRepBuilder(BRepType.OpenShell);
         // Short edges are allowed so that tiny tessellated segments or small extrusions do not
         // make the builder reject the shell.
         myBuilder.SetAllowShortEdges();

         // The curve's degree and knots are reused in both directions. This is only consistent
         // because the row count was chosen to equal the control point count.
         var brepSurface = BRepBuilderSurfaceGeometry.CreateNURBSSurface(nurbSpline.Degree, nurbSpline.Degree,
             nurbSpline.Knots.Cast<double>().ToList(), nurbSpline.Knots.Cast<double>().ToList(),
             surfacePointsToBrepSurface, false, null);

         // ---------------------------------------------------------------------
         // Create edge geometry to both nurb curves and both lines
         // ---------------------------------------------------------------------                    
         var brepEdgeNurbSpline = BRepBuilderEdgeGeometry.Create(nurbSpline);
         var brepEdgeNurbSplineExtruded = BRepBuilderEdgeGeometry.Create(nurbSplineExtruded);
         var brepEdgeLineClosed1 = BRepBuilderEdgeGeometry.Create(lineClosed1);
         var brepEdgeLineClosed2 = BRepBuilderEdgeGeometry.Create(lineClosed2);
         var face = myBuilder.AddFace(brepSurface, false);

         var loop = myBuilder.AddLoop(face);

         var edge1 = myBuilder.AddEdge(brepEdgeLineClosed1);
         var edge2 = myBuilder.AddEdge(brepEdgeLineClosed2);
         var edge3 = myBuilder.AddEdge(brepEdgeNurbSpline);
         var edge4 = myBuilder.AddEdge(brepEdgeNurbSplineExtruded);
         // The co-edge orientations walk the boundary as one closed cycle: up line1, back along
         // the base spline, down line2 and along the extruded spline. Changing one flag breaks the
         // loop.
         myBuilder.AddCoEdge(loop, edge1, true);
         myBuilder.AddCoEdge(loop, edge3, false);
         myBuilder.AddCoEdge(loop, edge2, false);
         myBuilder.AddCoEdge(loop, edge4, true);
         myBuilder.FinishLoop(loop);
         myBuilder.FinishFace(face);

         // An open shell holds a single face. The result is null unless Finish reports success.
         var myBuilderOutcome = myBuilder.Finish();

         if (myBuilderOutcome.Equals(BRepBuilderOutcome.Success))
         {
            Solid result = myBuilder.GetResult();
            return result;
         }
         return null;
      }

      /// <summary>
      /// This function creates a solid by the BoundingBox sent. This is useful followed by Intersect to get the
      /// intersection between a element's geometry and the BoundingBox.
      /// </summary>
      public static Solid SolidByBoundingBox(BoundingBoxXYZ boundingBoxXYZ)
      {
         var maxPoint = boundingBoxXYZ.Max;
         var minPoint = boundingBoxXYZ.Min;

         // The extra 0.1 in model units makes the box stand slightly taller than the bounds, so
         // geometry lying exactly on the top face still intersects. A flat box still gets this
         // height.
         double height = Math.Abs(maxPoint.Z - minPoint.Z) + 0.1;

         // create corners of box
         var point1 = new XYZ(minPoint.X, maxPoint.Y, minPoint.Z);
         // The rectangle is taken at Min.Z and extruded up. Any Transform on the bounding box is
         // ignored, so Min and Max are used as plain coordinates.
         var point2 = new XYZ(maxPoint.X, maxPoint.Y, minPoint.Z);
         var point3 = new XYZ(maxPoint.X, minPoint.Y, minPoint.Z);

         var points = new List<XYZ>() { minPoint, point1, point2, point3 };

         var line1 = Line.CreateBound(minPoint, point1);
         var line2 = Line.CreateBound(point1, point2);
         var line3 = Line.CreateBound(point2, point3);
         var line4 = Line.CreateBound(point3, minPoint);


         var CurveBoxList = new List<Curve>() { line1, line2, line3, line4 };
         var CurveBox = CurveLoop.Create(CurveBoxList);

         var CurveBoxListOfList = new List<CurveLoop>() { CurveBox };
         var CurveBoxSolid = GeometryCreationUtilities.CreateExtrusionGeometry(CurveBoxListOfList, XYZ.BasisZ, height);

         return CurveBoxSolid;
      }

      /// <summary>
      /// This function calculates the angle in radian between two given vectors.
      /// </summary>
      /// <param name="vector1"> This is a vector used as base to calculate the angle, the angle will be calculated
      /// in the counter-clockwise from this base vector.
      /// Can receive either normalized vectors or not normalized vectors, results will be the same.</param>
      /// <param name="vector2"> This is the second vector used to calculate the angle. The angle will be calculated
      /// in the counter-clockwise from the vector1 to this one. Can receive either normalized vectors or not
      /// normalized vectors, results will be the same.</param>
      /// <returns> Returns a double value of the counter-clockwise angle between the vectors on the radian unit. </returns>
      public static double GetAngleBetweenVectors
      (
         XYZ vector1,
         XYZ vector2
      )
      {
         // Only X and Y are used, so this is the angle of the projections onto the XY plane. The
         // result is in the range [0, 2π). For example, from (0,1) to (1,0) the difference is
         // -π/2, which becomes 3π/2.
         double v1_angle = Math.Atan2(vector2.Y, vector2.X) - Math.Atan2(vector1.Y, vector1.X);

         if (v1_angle < 0)
            v1_angle += 2 * Math.PI;

         return v1_angle;
      }

      /// <summary>
      /// This function checks if a 2D point is inside a rectangle that has 4 corners defined by the parameters sent.
      /// </summary>
      /// <param name="point"> A 2D point that will be checked if is inside of rectangle. </param>
      /// <param name="rectangleCorners">The 4 corners are a list to be generic as possible. The corners' order needs 
      ///  to be the clockwise or counter clockwise sequence of points, starting on a corner, do not apply other rule
      ///  than the point order needs to correspond with any of the clockwise or counter clockwise rotation of point
      /// on rectangle. </param>
      public static bool IsPointInsideRectangle
      (
         XYZ point,
         List<XYZ> rectangleCorners
      )
      {
         double x = point.X;
         double Ax = rectangleCorners[0].X;
         double Bx = rectangleCorners[1].X;
         double Cx = rectangleCorners[2].X;
         double Dx = rectangleCorners[3].X;

         double y = point.Y;
         double Ay = rectangleCorners[0].Y;
         double By = rectangleCorners[1].Y;
         double Cy = rectangleCorners[2].Y;
         double Dy = rectangleCorners[3].Y;

         // Sides a to d run around the polygon, and e to h are the distances from the point to
         // each corner.
         double a = Math.Sqrt((Ax - Bx) * (Ax - Bx) + (Ay - By) * (Ay - By));
         double b = Math.Sqrt((Bx - Cx) * (Bx - Cx) + (By - Cy) * (By - Cy));
         double c = Math.Sqrt((Cx - Dx) * (Cx - Dx) + (Cy - Dy) * (Cy - Dy));
         double d = Math.Sqrt((Dx - Ax) * (Dx - Ax) + (Dy - Ay) * (Dy - Ay));
         double e = Math.Sqrt((Ax - x) * (Ax - x) + (Ay - y) * (Ay - y));
         double f = Math.Sqrt((Bx - x) * (Bx - x) + (By - y) * (By - y));
         double g = Math.Sqrt((Cx - x) * (Cx - x) + (Cy - y) * (Cy - y));
         double h = Math.Sqrt((Dx - x) * (Dx - x) + (Dy - y) * (Dy - y));
         double u1 = (a + e + f) / 2.0;
         double u2 = (b + f + g) / 2.0;
         double u3 = (c + g + h) / 2.0;
         double u4 = (d + h + e) / 2.0;
         // Heron's formula gives the area of each triangle formed by the point and one side. The
         // four areas sum to the rectangle area only when the point lies inside or on the edge.
         double area1 = Math.Sqrt(u1 * (u1 - a) * (u1 - e) * (u1 - f));
         double area2 = Math.Sqrt(u2 * (u2 - b) * (u2 - f) * (u2 - g));
         double area3 = Math.Sqrt(u3 * (u3 - c) * (u3 - g) * (u3 - h));
         double area4 = Math.Sqrt(u4 * (u4 - d) * (u4 - h) * (u4 - e));
         // a*b is the rectangle area, which holds only if consecutive corners are given. Rounding
         // can push a Heron product slightly below zero, making Sqrt return NaN.
         double error = area1 + area2 + area3 + area4 - (a * b);

         // The tolerance is an absolute area of 1 square model unit, not relative to the rectangle
         // size. A NaN error compares false and so yields false.
         if (error < 1) return true;
         return false;
      }
   }
}
