/*
 * Creates Revit grids at points the user picks in a floor plan, ceiling plan or detail view,
 * shaping each grid from the walls found around the pick. Execute reads the grid type name, finds
 * that type and then loops over picks. For each pick it opens the transaction, gathers walls that
 * intersect a square prism around the point and branches on how many it finds. For two walls it
 * also branches on how they meet. The static helpers classify connections, intersect extended
 * location lines and build edge lines about 10 feet long, and each grid made gets the resolved
 * type and the shared vertical extents.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Microsoft.Win32;
using Autodesk.Revit.UI.Selection;

#endregion

namespace GridSolution

{
    /// <summary>
    /// External command with manual transaction mode, so Execute starts, commits and rolls back its
    /// own Transaction around each pick.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class GridSolution : IExternalCommand
    {
        #region Vars

        public const double hordeLength = 10.0; //length of our line in foot

        /// <summary>
        /// Read by every grid-making branch of Execute; when true, the newest element in the active
        /// view gets a leader on End1 with its elbow set by CalculateLeader.
        /// </summary>
        public static bool setElbowOnGrid = false; //do we create elbow for grids

        /// <summary>
        /// Upper vertical extent passed, with a lower extent of 0, to SetVerticalExtents for each
        /// grid Execute creates.
        /// </summary>
        public static double topExtents = 100;

        #endregion

        #region BasicFunctions

        //Is point lying on the wall location line
        private static bool checkPointOnLine(XYZ point, Wall wall)
        {
            bool withinDistance = false;
            double wallLength = 0;

            LocationCurve wallCurve = wall.Location as LocationCurve;

            wallLength = wallCurve.Curve.Length;

            XYZ firstPoint = wallCurve.Curve.GetEndPoint(0);
            XYZ secondPoint = wallCurve.Curve.GetEndPoint(1);

            Line firstLine = Line.CreateBound(point, firstPoint);
            Line secondLine = Line.CreateBound(point, secondPoint);

            // The point lies on the location segment when its distances to the two ends add up to
            // the curve length, compared after rounding to 8 decimals; e.g. wall (0,0)-(10,0),
            // point (4,0) gives 4+6=10 and true, point (4,3) gives 5+6.708 and false.
            if (Math.Round(firstLine.Length + secondLine.Length, 8) == Math.Round(wallLength, 8))
            {
                withinDistance = true;
            }

            return withinDistance;
        }

        //Is point lays withing wall Width/2 distance
        private static bool getDistanceFromWallToPoint(XYZ point, Wall wall)
        {
            LocationCurve curve = wall.Location as LocationCurve;

            double wallLength = curve.Curve.Length;
            double wallWidth = wall.Width / 2;
            double distanceToCurve = curve.Curve.Distance(point);

            bool result = false;

            // Strict comparison: with a 0.5 ft wall the limit is 0.25, so a point 0.2 from the
            // curve gives true and a point exactly 0.25 away gives false.
            if (distanceToCurve < wallWidth)
            {
                result = true;
            }
            else
            {
                result = false;
            }

            return result;
        }

        //Is point lays withing Wall.Width/2 distance to the connection 
        private static bool checkProximityToEnd(XYZ point, Wall wall)
        {
            bool result = false;

            double dist = wall.Width / 2;

            LocationCurve wallLoc = wall.Location as LocationCurve;
            XYZ pointOne = wallLoc.Curve.GetEndPoint(0);
            XYZ pointTwo = wallLoc.Curve.GetEndPoint(1);

            // Inclusive test against both ends; the non-short-circuit | evaluates both distances
            // before combining them.
            if (point.DistanceTo(pointOne) <= dist | point.DistanceTo(pointTwo) <= dist)
            {
                result = true;
            }

            return result;
        }

        #region MathFunctions

        //Function that returns angle between two lines
        private static double getAngle(Line line1, Line line2)
        {
            // Each Atan2 gives a line's heading in the XY plane, and the result is their
            // difference in radians, not normalised, so it can range beyond ±π; e.g. line1 along
            // +Y and line2 along +X give π/2.
            var result = Math.Atan2(line1.GetEndPoint(1).Y - line1.GetEndPoint(0).Y,
                    line1.GetEndPoint(1).X - line1.GetEndPoint(0).X) -
                Math.Atan2(line2.GetEndPoint(1).Y - line2.GetEndPoint(0).Y,
                    line2.GetEndPoint(1).X - line2.GetEndPoint(0).X);
            return result;
        }

        //Function that returns median line between two lines at the point
        private static Line getMyMedian(Line line1, Line line2, XYZ point)
        {
            XYZ pFirst, pSecond, projectionSecond;
            double offset = 1;
            Line resultBiect;

            // pFirst becomes the end of line1 nearer the point and pSecond the farther end, so the
            // direction below runs from the far end toward the point.
            if (point.DistanceTo(line1.GetEndPoint(0)) < point.DistanceTo(line1.GetEndPoint(1)))
            {
                pSecond = line1.GetEndPoint(1);
                pFirst = line1.GetEndPoint(0);
            }
            else
            {
                pSecond = line1.GetEndPoint(0);
                pFirst = line1.GetEndPoint(1);
            }

            // Only line2's far end is kept; its near end is not needed for the direction.
            if (point.DistanceTo(line2.GetEndPoint(0)) < point.DistanceTo(line2.GetEndPoint(1)))
            {
                projectionSecond = line2.GetEndPoint(1);
            }
            else
            {
                projectionSecond = line2.GetEndPoint(0);
            }

            // Both unit vectors point from each line's far end toward the point.
            XYZ firstDirection = (point - pSecond).Normalize();
            XYZ secondDirection = (point - projectionSecond).Normalize();

            // Stepping one unit back from the point along each line and averaging the two
            // positions gives a point inside the angle on the bisector, with Z forced to 0; e.g.
            // point (0,0) with far ends (10,0) and (0,10) gives (0.5,0.5).
            XYZ middlePoint = new XYZ(((point - firstDirection).X + (point - secondDirection).X) / 2,
                ((point - firstDirection).Y + (point - secondDirection).Y) / 2, 0);

            Line firstToMiddle = Line.CreateBound(middlePoint, point);
            Line firstToTheEnd = Line.CreateBound(middlePoint, pFirst);

            // offset records whether the middle point is closer to the point than to line1's near
            // end, and that decides which way the 10-unit result runs.
            if (firstToMiddle.Length < firstToTheEnd.Length)
            {
                offset = 1;
            }
            else
            {
                offset = 0;
            }

            // The returned line ends at the point and starts 10 units along or against the
            // direction toward the middle point.
            XYZ biectDir = (middlePoint - point).Normalize();

            if (offset == 1)
            {
                resultBiect = Line.CreateBound(point + biectDir.Multiply(10), point);
            }
            else
            {
                resultBiect = Line.CreateBound(point - biectDir.Multiply(10), point);
            }

            return resultBiect;
        }

        //Function that creates normal line using two points
        private static Line getNormal(XYZ firstPoint, XYZ secondPoint)
        {
            // Returns a 10-unit line starting at the segment midpoint and pointing along direction
            // × Z, which turns the segment direction clockwise in plan; e.g. (0,0)-(4,0) gives
            // (2,0)-(2,-10).
            Line axis = Line.CreateBound(firstPoint, secondPoint);
            XYZ centre = axis.Evaluate(0.5, true);
            XYZ unitaryVec = axis.Direction.Normalize();
            XYZ cross = new XYZ(0, 0, 1);
            XYZ offset = unitaryVec.CrossProduct(cross);
            XYZ dodatek = centre + offset.Multiply(10);

            return Line.CreateBound(centre, dodatek);
        }

        private static Line getCornerLine(ICollection<Line> lines, XYZ point)
        {
            XYZ corner1 = new XYZ();
            XYZ corner2 = new XYZ();

            Line cornerLine = Line.CreateBound(corner1, corner2);

            XYZ cornerCenter = cornerLine.Evaluate(0.5, true);
            XYZ direction = cornerLine.Direction.Normalize();
            XYZ crossUp = new XYZ(0, 0, 1);
            XYZ cross = direction.CrossProduct(crossUp);
            XYZ finalPoint = cornerCenter + cross.Multiply(10);

            return Line.CreateBound(cornerCenter, finalPoint);
        }

        private static bool isWallsParallel(Wall wall1, Wall wall2)
        {
            bool result;

            XYZ wallOne = wall1.Orientation;
            XYZ wallTwo = wall2.Orientation;

            // Only the directions of the two Orientation vectors matter: equal or opposite
            // vectors, such as (0,1,0) and (0,-1,0), have a zero cross product and count as
            // parallel.
            XYZ cross = wallOne.CrossProduct(wallTwo);

            if (cross.IsZeroLength())
            {
                result = true;
            }
            else
            {
                result = false;
            }

            return result;
        }

        #endregion

        #endregion

        #region TryCatch

        /// <summary>
        /// Returns one of three labels from location-curve endpoints; Execute compares the label
        /// with string-table entries to pick a grid strategy.
        /// </summary>
        private static string checkConnectionType(Wall wall1, Wall wall2)
        {
            string result = "";

            LocationCurve locCurve1 = wall1.Location as LocationCurve;
            LocationCurve locCurve2 = wall2.Location as LocationCurve;

            XYZ pOne = locCurve1.Curve.GetEndPoint(0);
            XYZ pTwo = locCurve1.Curve.GetEndPoint(1);
            XYZ pThree = locCurve2.Curve.GetEndPoint(0);
            XYZ pFour = locCurve2.Curve.GetEndPoint(1);

            // Shared endpoints are tested first because a shared endpoint also passes the on-line
            // test (distance 0 plus the full length), so this order keeps end-to-end joins out of
            // the T label; anything failing both tests is labelled L.
            if (pOne.IsAlmostEqualTo(pThree) | pOne.IsAlmostEqualTo(pFour) |
                pTwo.IsAlmostEqualTo(pThree) | pTwo.IsAlmostEqualTo(pFour))
            {
                result = "2_End_2_End";
            }
            else if (checkPointOnLine(pOne, wall2) | checkPointOnLine(pTwo, wall2) |
                     checkPointOnLine(pThree, wall1) | checkPointOnLine(pFour, wall1))
            {
                result = "2_End_T";
            }
            else
            {
                result = "2_End_L";
            }

            return result;
        }

        /// <summary>
        /// True when the point is equally far from both location curves after rounding to 8
        /// decimals; Execute uses this to choose the line from the nearer end of wall one through
        /// the point.
        /// </summary>
        private static bool checkConnectionDistace(XYZ point, Wall wall1, Wall wall2)
        {
            bool result = false;

            LocationCurve locCurveOne = wall1.Location as LocationCurve;
            LocationCurve locCurveTwo = wall2.Location as LocationCurve;

            double distOne = locCurveOne.Curve.Distance(point);
            double distTwo = locCurveTwo.Curve.Distance(point);

            if (Math.Round(distOne, 8) == Math.Round(distTwo, 8))
            {
                result = true;
            }

            return result;
        }

        //Gets closest wall according to PROJECTION and not point! 
        private static Wall getClosestWall(XYZ point, Wall wall1, Wall wall2)
        {
            Wall result = null;

            LocationCurve locCurveOne = wall1.Location as LocationCurve;
            LocationCurve locCurveTwo = wall2.Location as LocationCurve;

            double distOne = locCurveOne.Curve.Distance(point);
            double distTwo = locCurveTwo.Curve.Distance(point);

            // Distances are to the location curves, not to endpoints; on a tie after rounding
            // wall2 is returned.
            if (Math.Round(distOne, 8) < Math.Round(distTwo, 8))
            {
                result = wall1;
            }
            else
            {
                result = wall2;
            }

            return result;
        }

        #endregion

        #region Functions

        //Are walls connected at their ends
        private static bool isWallsConnect(Wall wall1, Wall wall2)
        {
            bool result = false;

            LocationCurve locCurveOne = wall1.Location as LocationCurve;
            LocationCurve locCurveTwo = wall2.Location as LocationCurve;

            XYZ firstPointOne = locCurveOne.Curve.GetEndPoint(0);
            XYZ secondPointOne = locCurveOne.Curve.GetEndPoint(1);
            XYZ firstPointTwo = locCurveTwo.Curve.GetEndPoint(0);
            XYZ secondPointTwo = locCurveTwo.Curve.GetEndPoint(1);

            // Same shared-endpoint test as the first branch of checkConnectionType, using the
            // IsAlmostEqualTo tolerance.
            if (firstPointOne.IsAlmostEqualTo(firstPointTwo) |
                firstPointOne.IsAlmostEqualTo(secondPointTwo) |
                secondPointOne.IsAlmostEqualTo(firstPointTwo) |
                secondPointOne.IsAlmostEqualTo(secondPointTwo))
            {
                result = true;
            }

            return result;
        }

        //Is walls almost connect
        private static bool isWallsAlmostConnect(Wall wall1, Wall wall2)
        {
            double distance = wall1.Width;
            double wallTwoWidth = wall2.Width;

            LocationCurve locCurveOne = wall1.Location as LocationCurve;
            LocationCurve locCurveTwo = wall2.Location as LocationCurve;

            XYZ firstWallDir = (locCurveOne.Curve.GetEndPoint(0) - locCurveOne.Curve.GetEndPoint(1)).Normalize();
            XYZ secondWallDir = (locCurveTwo.Curve.GetEndPoint(0) - locCurveTwo.Curve.GetEndPoint(1)).Normalize();

            // Each location segment is lengthened past both ends by its own wall width: the
            // direction runs end-to-start, so adding it pushes past the start and subtracting it
            // pushes past the end.
            XYZ firstPoint = locCurveOne.Curve.GetEndPoint(0) + firstWallDir * distance;
            XYZ secondPoint = locCurveOne.Curve.GetEndPoint(1) - firstWallDir * distance;

            XYZ firstExtendPoint = locCurveTwo.Curve.GetEndPoint(0) + secondWallDir * wallTwoWidth;
            XYZ secondExtendPoint = locCurveTwo.Curve.GetEndPoint(1) - secondWallDir * wallTwoWidth;

            double r1, r2, r3, r4;

            // r1 and r2 are the signed sides of wall one's extended ends relative to wall two's
            // extended line, and r3 and r4 are the reverse, all in XY only.
            r1 = (secondExtendPoint.X - firstExtendPoint.X) * (firstPoint.Y - firstExtendPoint.Y) -
                (secondExtendPoint.Y - firstExtendPoint.Y) * (firstPoint.X - firstExtendPoint.X);
            r2 = (secondExtendPoint.X - firstExtendPoint.X) * (secondPoint.Y - firstExtendPoint.Y) -
                (secondExtendPoint.Y - firstExtendPoint.Y) * (secondPoint.X - firstExtendPoint.X);
            r3 = (secondPoint.X - firstPoint.X) * (firstExtendPoint.Y - firstPoint.Y) -
                (secondPoint.Y - firstPoint.Y) * (firstExtendPoint.X - firstPoint.X);
            r4 = (secondPoint.X - firstPoint.X) * (secondExtendPoint.Y - firstPoint.Y) -
                (secondPoint.Y - firstPoint.Y) * (secondExtendPoint.X - firstPoint.X);

            // Both pairs must lie on opposite sides, so only a proper crossing counts and touching
            // or collinear segments give false; e.g. wall1 (0,0)-(10,0) width 2 becomes
            // (-2,0)-(12,0) and wall2 (5,1.5)-(5,5) width 2 becomes (5,-0.5)-(5,7), which cross,
            // while with both widths 1 wall2 reaches only (5,0.5) and the result is false.
            return (r1 * r2 < 0) & (r3 * r4 < 0);
        }

        //Gets intersection point as a XYZ coord
        private static XYZ getIntersectionPoint(Wall wall1, Wall wall2)
        {
            double wallOneWidth = wall1.Width,
                wallTwoWidth = wall2.Width;

            LocationCurve wallOne = wall1.Location as LocationCurve;
            LocationCurve wallTwo = wall2.Location as LocationCurve;

            XYZ nDirection = (wallOne.Curve.GetEndPoint(0) - wallOne.Curve.GetEndPoint(1)).Normalize();
            XYZ nSDirection = (wallTwo.Curve.GetEndPoint(0) - wallTwo.Curve.GetEndPoint(1)).Normalize();

            // Lengthening along the wall's own direction does not move the infinite line, so the
            // crossing found below is that of the location lines themselves.
            XYZ firstPointOne = wallOne.Curve.GetEndPoint(0) + nDirection * wallOneWidth;
            XYZ secondPointOne = wallOne.Curve.GetEndPoint(1) - nDirection * wallOneWidth;

            XYZ nFirstExtendPoint = wallTwo.Curve.GetEndPoint(0) + nSDirection * wallTwoWidth;
            XYZ nSecondExtendPoint = wallTwo.Curve.GetEndPoint(1) - nSDirection * wallTwoWidth;

            // The two extended location lines are crossed in determinant form, which needs no
            // slope, so a wall parallel to the Y axis is handled. Parallel walls give a zero
            // denominator. The Z of the result is always 0.
            double denom = (firstPointOne.X - secondPointOne.X) * (nFirstExtendPoint.Y - nSecondExtendPoint.Y) -
                           (firstPointOne.Y - secondPointOne.Y) * (nFirstExtendPoint.X - nSecondExtendPoint.X);
            double crossOne = firstPointOne.X * secondPointOne.Y - firstPointOne.Y * secondPointOne.X;
            double crossTwo = nFirstExtendPoint.X * nSecondExtendPoint.Y - nFirstExtendPoint.Y * nSecondExtendPoint.X;

            // Example: wall1 (0,0)-(10,0) and wall2 (5,2)-(5,8), both width 1, give points
            // (-1,0),(11,0) and (5,1),(5,9), so denom is 96, crossOne 0 and crossTwo 40, giving x
            // = 480/96 = 5 and y = 0.
            double xCoord = (crossOne * (nFirstExtendPoint.X - nSecondExtendPoint.X) -
                             (firstPointOne.X - secondPointOne.X) * crossTwo) / denom;
            double yCoord = (crossOne * (nFirstExtendPoint.Y - nSecondExtendPoint.Y) -
                             (firstPointOne.Y - secondPointOne.Y) * crossTwo) / denom;

            return new XYZ(xCoord, yCoord, 0);
        }

        //Function to get Tangent between extended walls
        private static Line getTangent(XYZ firstPoint, XYZ secondPoint)
        {
            Line axis = Line.CreateBound(firstPoint, secondPoint);
            XYZ centre = axis.Evaluate(0.5, true);
            XYZ unitaryVec = axis.Direction.Normalize();
            XYZ cross = new XYZ(0, 0, 1);
            XYZ offset = unitaryVec.CrossProduct(cross);

            // First builds the same clockwise 10-unit normal as getNormal from the segment
            // midpoint.
            XYZ normalEnd = centre + offset.Multiply(10);

            Line normal = Line.CreateBound(centre, normalEnd);
            XYZ normalCentre = normal.Evaluate(0.5, true);
            XYZ normalDirection = normal.Direction.Normalize();
            // Turning the normal clockwise again gives a direction opposite to the segment, so the
            // result is a 10-unit line parallel to the segment, starting 5 units off its midpoint;
            // e.g. (0,0)-(4,0) gives (2,-5)-(-8,-5).
            XYZ tangentOffset = normalDirection.CrossProduct(cross);

            XYZ tangentEnd = normalCentre + tangentOffset.Multiply(10);

            return Line.CreateBound(normalCentre, tangentEnd);
        }

        //Gets the horizontal edges of the wall solids
        private static ICollection<Line> GetWallPlaneBoundaries(Wall wall)
        {
            Options options = new Options();
            // Geometry is read with default Options, and only Solid objects are examined.
            GeometryElement geometry = wall.get_Geometry(options);
            ICollection<Line> boundaries = new List<Line>();

            foreach (GeometryObject geometryObject in geometry)
            {
                Solid solid = geometryObject as Solid;

                if (null != solid)
                {
                    int faceCount = 0;
                    double faceArea = 0;

                    foreach (Face face in solid.Faces)
                    {
                        faceCount++;
                        faceArea += face.Area;
                    }

                    // pointIndex cycles 1,2,1,2 over tessellated points, so odd-numbered points go
                    // to startPoint and even-numbered points go to endPoint; the counter carries
                    // across edges and resets only after passing 2.
                    int pointIndex = 1;
                    int pointCount = 1;
                    XYZ startPoint = new XYZ();
                    XYZ endPoint = new XYZ();
                    int edgeCount = 0;

                    foreach (Edge edge in solid.Edges)
                    {
                        edgeCount++;

                        // A straight edge tessellates to its two ends, so with the counter in step
                        // startPoint and endPoint hold that edge's ends.
                        foreach (XYZ tessellatedPoint in edge.Tessellate())
                        {
                            if (pointIndex > 2)
                            {
                                pointIndex = 1;
                            }

                            if (pointIndex == 1)
                            {
                                startPoint = tessellatedPoint;
                            }
                            else if (pointIndex == 2)
                            {
                                endPoint = tessellatedPoint;
                            }

                            pointCount++;
                            pointIndex++;
                        }

                        // Only edges with both ends at exactly Z = 0 in model coordinates are
                        // kept, compared without tolerance.
                        if (startPoint.Z == 0 & endPoint.Z == 0)
                        {
                            boundaries.Add(Line.CreateBound(startPoint, endPoint));
                        }
                    }
                }
            }

            return boundaries;
        }

        //Gets the grid line along the edge of the wall next to the point
        private static Line getEdgeLine(Wall wall, XYZ point, bool centerDirection)
        {
            Line edgeLine = null;

            LocationCurve wallLocation = wall.Location as LocationCurve;
            Curve wallCurve = wallLocation.Curve;

            short side = 1;

            XYZ startPoint = wallLocation.Curve.GetEndPoint(0);
            XYZ endPoint = wallLocation.Curve.GetEndPoint(1);

            try
            {
                // For a straight wall the cast yields null and reading Radius throws, which sends
                // control to the catch block that handles straight walls.
                Arc arc = wallCurve as Arc;

                double radius = arc.Radius;

                // The start point's distance to the centre equals the radius, so side 0 means the
                // picked point lies inside the circle and side 1 means it lies on or outside it.
                if (Line.CreateBound(wallCurve.GetEndPoint(0), arc.Center).Length > Line.CreateBound(point, arc.Center).Length)
                {
                    side = 0;
                }
                else
                {
                    side = 1;
                }

                // toCenter points from the pick toward the centre, so subtracting it moves away
                // from the centre.
                XYZ toCenter = (arc.Center - point).Normalize();

                // Side 1 runs radially from the inner face, radius minus half width from the
                // centre, out to the same distance beyond the point; e.g. centre (0,0), radius 10,
                // width 1, point (10.5,0) gives (20,0)-(9.5,0).
                if (side == 1)
                {
                    edgeLine = Line.CreateBound(point - toCenter * (radius - wall.Width / 2),
                        arc.Center - toCenter * (radius - wall.Width / 2));
                }
                else
                {
                    // Side 0 runs from the centre out past the point by one wall width; e.g. point
                    // (9.5,0) on the same wall gives (0,0)-(10.5,0).
                    edgeLine = Line.CreateBound(arc.Center, point - toCenter * wall.Width);
                }
            }
            catch
            {
                // Straight-wall branch: the grid crosses the wall at the point, perpendicular to
                // the segment between its location-curve ends.
                Line wallLine = Line.CreateBound(startPoint, endPoint);

                XYZ crossUp = new XYZ(0, 0, 1);
                // direction × Z turns the wall direction clockwise; for a wall along +X,
                // perpendicular is (0,-1,0).
                XYZ perpendicular = wallLine.Direction.Normalize().CrossProduct(crossUp);

                double tolerance = 0.01;

                XYZ innerPoint = point - perpendicular * wall.Width / 2;
                XYZ outerPoint = point + perpendicular * wall.Width / 2;

                // deviation is near zero only when innerPoint lies on the location segment, that
                // is when the pick sits half a width off the location line against the
                // perpendicular.
                double deviation = wallLine.Length - innerPoint.DistanceTo(wallLine.GetEndPoint(1)) -
                                   innerPoint.DistanceTo(wallLine.GetEndPoint(0));

                XYZ sidePoint;

                if (deviation < tolerance & deviation > -tolerance)
                {
                    sidePoint = innerPoint;
                }
                else
                {
                    sidePoint = outerPoint;
                }

                Line pointLine = Line.CreateBound(point, sidePoint);
                Line firstLine = Line.CreateBound(point - perpendicular.Multiply(10), point + perpendicular * wall.Width);
                Line secondLine = Line.CreateBound(point + perpendicular.Multiply(10), point - perpendicular * wall.Width);

                // pointLine runs along +perpendicular when sidePoint is outerPoint, which selects
                // firstLine; otherwise secondLine is used. Either way the grid starts 10 ft out on
                // one side and ends one wall width past the point on the other.
                if (pointLine.Direction.IsAlmostEqualTo(firstLine.Direction))
                {
                    side = 1;
                }
                else
                {
                    side = 0;
                }

                if (side == 1)
                {
                    // Example: wall (0,0)-(10,0) width 1, point (4,0.5): innerPoint (4,1) is off
                    // the wall, so side 1 and the grid runs (4,10.5)-(4,-0.5); point (4,-0.5) puts
                    // innerPoint on the wall, giving side 0 and (4,-10.5)-(4,0.5).
                    edgeLine = firstLine;
                }
                else
                {
                    edgeLine = secondLine;
                }

                // Used when the pick is on the location line: the far end sits only half a width
                // beyond the point, so for point (4,0) on the wall above the grid runs
                // (4,10)-(4,-0.5).
                if (centerDirection)
                {
                    edgeLine = Line.CreateBound(point - perpendicular.Multiply(10), point + perpendicular * 0.5 * wall.Width);
                }
            }

            return edgeLine;
        }

        //Gets all walls around the cursor
        private static ICollection<Element> GetWallsOnCursor(Document document, XYZ point, double kube_length, double cutOffset)
        {
            string debugId = "Ids return: ";

            // The base square has side kube_length, is centred on the point in plan and sits half
            // that length below it; e.g. point (0,0,0) and length 10 give corners (-5,-5,-5) and
            // (5,5,-5).
            XYZ box_start = point - XYZ.BasisX.Multiply(kube_length / 2) - XYZ.BasisY.Multiply(kube_length / 2) - XYZ.BasisZ.Multiply(kube_length / 2);

            XYZ box_stop = box_start + XYZ.BasisX.Multiply(kube_length) + XYZ.BasisY.Multiply(kube_length);

            List<Curve> curveList = new List<Curve>();

            // The four edges are ordered head to tail (up, across, down, back) because
            // CurveLoop.Create needs a contiguous loop.
            var kubik = Line.CreateBound(box_start, box_start.Add(XYZ.BasisY.Multiply(kube_length)));

            var kubis = Line.CreateBound(box_stop.Subtract(XYZ.BasisX.Multiply(kube_length)), box_stop);

            var kubils = Line.CreateBound(box_stop, box_stop.Subtract(XYZ.BasisY.Multiply(kube_length)));

            var kubilsi = Line.CreateBound(box_start.Add(XYZ.BasisX.Multiply(kube_length)), box_start);

            curveList.Add(kubik);
            curveList.Add(kubis);
            curveList.Add(kubils);
            curveList.Add(kubilsi);

            CurveLoop curveLoop = CurveLoop.Create(curveList);

            // The square is extruded upward by cutOffset and used as an intersection filter, so
            // any element whose geometry meets the prism passes; Execute passes the view's top
            // clip offset here.
            ElementFilter filter =
                new ElementIntersectsSolidFilter(GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop>() { curveLoop }, XYZ.BasisZ, cutOffset), false);

            IEnumerable<Element> walls = new FilteredElementCollector(document).WherePasses(filter);

            ICollection<Element> wallsResultList = new List<Element>();

            // Only elements that are Wall instances are returned.
            foreach (var wall in walls)
            {
                if (wall is Wall)
                {
                    wallsResultList.Add(wall);

                    debugId +=
                        wall.Id.IntegerValue.ToString() +
                        "_";
                }
            }

            return wallsResultList;
        }

        //Remakes leader positioning
        private Leader CalculateLeader(Leader leader)
        {
            XYZ negativeVectorOffset = null;

            // The elbow is put at the midpoint of anchor and end; e.g. anchor (0,0,0) and end
            // (4,2,0) give (2,1,0).
            negativeVectorOffset = new XYZ(leader.Anchor.X + (leader.End.X - leader.Anchor.X) / 2,
                leader.Anchor.Y + (leader.End.Y - leader.Anchor.Y) / 2,
                leader.Anchor.Z + (leader.End.Z - leader.Anchor.Z) / 2);

            leader.Elbow = negativeVectorOffset;

            return leader;
        }

        private static string setJoinType(ICollection<Element> wallsElements, string joinType)
        {
            return "whatever";
        }

        #endregion

        #region Execution

        //Function that converts 3D Vector into 2D Vector by cutting Z Axis (setting it to 0)
        private static XYZ convertTo2D(XYZ point)
        {
            point = new XYZ(point.X, point.Y, 0);
            return point;
        }

        /// <summary>
        ///     This function enables to create grids in model.
        /// </summary>
        /// <param name="commandData">Autodesk Revit app data.</param>
        /// <param name="message">It returns error message if there's any.</param>
        /// <param name="elements">Another Element in set.</param>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIApplication uiApp = commandData.Application;
            Document document = uiApp.ActiveUIDocument.Document;
            Selection selection = uiApp.ActiveUIDocument.Selection;

            // One Transaction object is reused: each pass starts it and must end it with the
            // commit or a rollback before the next Start.
            Transaction trans = new Transaction(document, MultiLan.LocalMultiLan.Instance.Translate("Applying changes."));
            View activeView = document.ActiveView;
            // Counts picks; the loop stops after 100.
            int n = 0;
            bool gridTypeFound = false;
            Cls_ChooseGrid.Cls_ChooseGrid userChoice = new Cls_ChooseGrid.Cls_ChooseGrid();
            IList<Element> gridTypes = new FilteredElementCollector(document).OfClass(typeof(GridType)).ToElements();

            string gridTypeName = "";

            try
            {
                // Both the registry key and value name come from the string table. If GetValue
                // yields null, ToString throws and the catch supplies the default name from the
                // string table.
                gridTypeName = Registry.GetValue(StringTableLoader.GetString(19593), StringTableLoader.GetString(19675), "").ToString();
            }
            catch
            {
                gridTypeName = StringTableLoader.GetString(19677);
            }

            // Starts from the document's default grid type; each type whose name matches
            // overwrites it, so with duplicate names the last match wins.
            ElementId currentLinetypeId = document.GetDefaultElementTypeId(ElementTypeGroup.GridType);

            foreach (Element gridType in gridTypes)
            {
                if (gridType.Name == gridTypeName)
                {
                    currentLinetypeId = gridType.Id;
                    gridTypeFound = true;
                }
            }

            // With no matching type, a message is shown and the grid family chooser is opened, and
            // the command returns without creating any grid.
            if (!gridTypeFound)
            {
                TaskDialog.Show(MultiLan.LocalMultiLan.Instance.Translate(StringTableLoader.GetString(19648)),
                    MultiLan.LocalMultiLan.Instance.Translate(StringTableLoader.GetString(19511)) + gridTypeName +
                    MultiLan.LocalMultiLan.Instance.Translate(StringTableLoader.GetString(19519)));

                userChoice.LoadChooseGridFamilies(commandData.Application, document, false);

                return Result.Succeeded;
            }

            try
            {
                // Cancelling PickPoint throws, and the inner catch turns that into a rollback and
                // a normal return, so this is how the user ends the loop before 100 picks.
                while (n < 100)
                {
                    bool finish = true;

                    n++;

                    // Any other active view type gets a message and ends the command.
                    if ((activeView.ViewType == ViewType.FloorPlan) | (activeView.ViewType == ViewType.CeilingPlan)
                        | (activeView.ViewType == ViewType.Detail))
                    {
                        trans.Start();

                        PlanViewRange planViewRange = (activeView as ViewPlan).GetViewRange();

                        // The top clip plane offset becomes the height of the search prism,
                        // measured from its base.
                        double offset = planViewRange.GetOffset(PlanViewPlane.TopClipPlane);

                        planViewRange.GetOffset(PlanViewPlane.CutPlane);

                        planViewRange.GetOffset(PlanViewPlane.BottomClipPlane);

                        try
                        {
                            XYZ point = selection.PickPoint(MultiLan.LocalMultiLan.Instance.Translate("Pick Point."));

                            // First search uses a 10 ft square around the pick.
                            double cutOffset = 10;

                            ICollection<Element> collectedWalls = new List<Element>();

                            collectedWalls = GetWallsOnCursor(document, point, cutOffset, offset);

                            Element wallOnePick;

                            // A pick closer to a wall's location curve than half its width rejects
                            // the whole pick: a dialog, one rollback (finish guards against
                            // repeats) and no grid.
                            foreach (var wall in collectedWalls)
                            {
                                if (wall is Wall & finish)
                                {
                                    Wall tempWall = wall as Wall;

                                    if (getDistanceFromWallToPoint(point, tempWall))
                                    {
                                        finish = false;

                                        TaskDialog.Show(MultiLan.LocalMultiLan.Instance.Translate("Grid creator error. "),
                                            MultiLan.LocalMultiLan.Instance.Translate("You call me outside of wall."));

                                        trans.RollBack();
                                    }
                                }
                            }

                            // A lone wall is searched again with a square 1.2 times its width, and
                            // the result is checked afresh below; if the smaller prism misses the
                            // wall, the count drops to 0 and the zero-walls message runs.
                            if (collectedWalls.Count == 1 & finish)
                            {
                                wallOnePick = collectedWalls.FirstOrDefault();

                                if (wallOnePick is Wall)
                                {
                                    cutOffset = (wallOnePick as Wall).Width * 1.2;
                                    collectedWalls.Clear();
                                    collectedWalls = GetWallsOnCursor(document, point, cutOffset, offset);
                                }
                            }

                            if (collectedWalls.Count == 1 & finish)
                            {
                                wallOnePick = collectedWalls.FirstOrDefault();

                                if (wallOnePick is Wall)
                                {
                                    Wall leaderWall = wallOnePick as Wall;

                                    // A pick on the location line gets the centred edge line;
                                    // otherwise the line spans to the far face.
                                    bool flag = checkPointOnLine(point, leaderWall);

                                    if (flag)
                                    {
                                        Grid grid = Grid.Create(document, getEdgeLine(leaderWall, point, true));

                                        grid.SetVerticalExtents(0, topExtents);

                                        grid.ChangeTypeId(currentLinetypeId);
                                    }
                                    else
                                    {
                                        Grid grid1 = Grid.Create(document, getEdgeLine(leaderWall, point, false));

                                        grid1.SetVerticalExtents(0, topExtents);

                                        grid1.ChangeTypeId(currentLinetypeId);
                                    }

                                    if (setElbowOnGrid)
                                    {
                                        // The new grid is taken to be the last element the
                                        // active-view collector returns; if that element is not a
                                        // Grid, a message replaces the elbow step.
                                        ElementId elementId = new
                                            FilteredElementCollector(document,
                                                document.ActiveView.Id).ToElements().Last().Id;
                                        Element element = document.GetElement(elementId);

                                        if (element is Grid)
                                        {
                                            Grid gridElb = element as Grid;

                                            // A leader on End1 is added when missing and read
                                            // back, then its elbow is moved to the midpoint and
                                            // written back with SetLeader.
                                            Leader leader = gridElb.GetLeader(DatumEnds.End1, document.ActiveView);

                                            if (leader == null)
                                            {
                                                gridElb.AddLeader(DatumEnds.End1, document.ActiveView);
                                                leader = gridElb.GetLeader(DatumEnds.End1, document.ActiveView);
                                            }

                                            leader = CalculateLeader(leader);

                                            gridElb.SetLeader(DatumEnds.End1, document.ActiveView, leader);
                                        }
                                        else
                                        {
                                            TaskDialog.Show(MultiLan.LocalMultiLan.Instance.Translate("Grid creator error. "),
                                                MultiLan.LocalMultiLan.Instance.Translate("There's no grid. "));
                                        }
                                    }
                                }
                            }
                            else if (collectedWalls.Count == 2 & finish)
                            {
                                // With exactly two walls, the first and last items of the
                                // collection are used as the pair.
                                Wall wallOne = collectedWalls.First() as Wall;
                                Wall wallTwo = collectedWalls.Last() as Wall;

                                LocationCurve curveWallOne = wallOne.Location as LocationCurve;

                                LocationCurve curveWallTwo = wallTwo.Location as LocationCurve;

                                // The join types at both ends of each wall are saved, set to Miter
                                // and set back to the saved values before any geometry is read;
                                // the same saved values are written again after the grid is made.
                                JoinType curveTypeOne = curveWallOne.get_JoinType(0);
                                JoinType curveTypeTwo = curveWallOne.get_JoinType(1);

                                JoinType joins_0 = curveWallTwo.get_JoinType(0);
                                JoinType joins_1 = curveWallTwo.get_JoinType(1);

                                curveWallOne.set_JoinType(0, JoinType.Miter);
                                curveWallOne.set_JoinType(1, JoinType.Miter);

                                curveWallTwo.set_JoinType(0, JoinType.Miter);
                                curveWallTwo.set_JoinType(1, JoinType.Miter);

                                curveWallOne.set_JoinType(0, curveTypeOne);
                                curveWallOne.set_JoinType(1, curveTypeTwo);

                                curveWallTwo.set_JoinType(0, joins_0);
                                curveWallTwo.set_JoinType(1, joins_1);

                                // The label from checkConnectionType is compared with string-table
                                // entries; a label matching neither falls through to an edge-line
                                // grid on wall one.
                                if (checkConnectionType(wallOne, wallTwo) == StringTableLoader.GetString(19552))
                                {
                                    // When the pick is equidistant from both walls, the grid runs
                                    // from the nearer end of wall one through the pick.
                                    if (checkConnectionDistace(point, wallOne, wallTwo))
                                    {
                                        XYZ biect;
                                        XYZ biec = convertTo2D(point);

                                        // End 0 is used when the pick is farther from end 1 than
                                        // from end 0.
                                        if (point.DistanceTo(curveWallOne.Curve.GetEndPoint(1)) > point.DistanceTo(curveWallOne.Curve.GetEndPoint(0)))
                                        {
                                            biect = convertTo2D(curveWallOne.Curve.GetEndPoint(0));
                                        }
                                        else
                                        {
                                            biect = convertTo2D(curveWallOne.Curve.GetEndPoint(1));
                                        }

                                        XYZ biectVector = (biec - biect).Normalize();

                                        // The line starts 10 ft beyond the pick and ends half of
                                        // wall one's width past that end; e.g. end (0,0), pick
                                        // (3,3) and width 1 give about (10.07,10.07) to
                                        // (-0.35,-0.35).
                                        Line biects = Line.CreateBound(biec + biectVector.Multiply(10), biect - biectVector * wallOne.Width / 2);

                                        Grid grid2 = Grid.Create(document, biects);
                                        grid2.SetVerticalExtents(0, topExtents);

                                        grid2.ChangeTypeId(currentLinetypeId);
                                    }
                                    else
                                    {
                                        // Otherwise the grid is the edge line on the wall whose
                                        // location curve lies nearer the pick.
                                        Wall shorterWall = getClosestWall(point, wallOne, wallTwo);

                                        Grid grid3 = Grid.Create(document, getEdgeLine(shorterWall, point, false));
                                        grid3.SetVerticalExtents(0, topExtents);

                                        grid3.ChangeTypeId(currentLinetypeId);
                                    }

                                    if (setElbowOnGrid)
                                    {
                                        ElementId elementId = new
                                            FilteredElementCollector(document,
                                                document.ActiveView.Id).ToElements().Last().Id;
                                        Element element = document.GetElement(elementId);

                                        if (element is Grid)
                                        {
                                            Grid gridElb = element as Grid;

                                            Leader leader = gridElb.GetLeader(DatumEnds.End1, document.ActiveView);

                                            if (leader == null)
                                            {
                                                gridElb.AddLeader(DatumEnds.End1, document.ActiveView);
                                                leader = gridElb.GetLeader(DatumEnds.End1, document.ActiveView);
                                            }

                                            leader = CalculateLeader(leader);

                                            gridElb.SetLeader(DatumEnds.End1, document.ActiveView, leader);
                                        }
                                        else
                                        {
                                            TaskDialog.Show(MultiLan.LocalMultiLan.Instance.Translate("Grid creator error. "),
                                                MultiLan.LocalMultiLan.Instance.Translate("There's no grid. "));
                                        }
                                    }
                                }
                                else if (checkConnectionType(wallOne, wallTwo) == StringTableLoader.GetString(19561))
                                {
                                    // The grid follows the ray from the two location lines'
                                    // crossing through the pick, running from 10 ft beyond the
                                    // pick back to it; e.g. crossing (5,0) and pick (5,3) give
                                    // (5,13)-(5,3).
                                    XYZ finalVector = (point - getIntersectionPoint(wallOne, wallTwo)).Normalize();

                                    Line nLine = Line.CreateBound(point + finalVector.Multiply(10), point);

                                    Grid grid = Grid.Create(document, nLine);
                                    grid.SetVerticalExtents(0, topExtents);

                                    grid.ChangeTypeId(currentLinetypeId);
                                }
                                else
                                {
                                    Grid grid = Grid.Create(document, getEdgeLine(wallOne, point, false));
                                    grid.SetVerticalExtents(0, topExtents);

                                    grid.ChangeTypeId(currentLinetypeId);
                                }

                                // Writes the saved join types back a second time, after the grid
                                // is made.
                                curveWallOne.set_JoinType(0, curveTypeOne);
                                curveWallOne.set_JoinType(1, curveTypeTwo);

                                curveWallTwo.set_JoinType(0, joins_0);
                                curveWallTwo.set_JoinType(1, joins_1);
                            }
                            else if (collectedWalls.Count > 2 & finish)
                            {
                                // With more than two walls the search is repeated with a 0.5 ft
                                // square, and only an exact count of two produces a grid.
                                cutOffset = 0.5;

                                collectedWalls.Clear();

                                collectedWalls = GetWallsOnCursor(document, point, cutOffset, offset);

                                try
                                {
                                    if (collectedWalls.Count == 2)
                                    {
                                        Wall wall1T4 = collectedWalls.First() as Wall;

                                        Wall wallT4 = collectedWalls.Last() as Wall;

                                        LocationCurve locationCurve1 = wall1T4.Location as LocationCurve;

                                        LocationCurve locationCurveT4 = wallT4.Location as LocationCurve;

                                        JoinType defaults = locationCurve1.get_JoinType(0);
                                        JoinType defaultsTwo = locationCurve1.get_JoinType(1);

                                        JoinType BackToDefaults = locationCurveT4.get_JoinType(0);
                                        JoinType BackToDefaultsTwo = locationCurveT4.get_JoinType(1);

                                        locationCurve1.set_JoinType(0, JoinType.Miter);
                                        locationCurve1.set_JoinType(1, JoinType.Miter);

                                        locationCurveT4.set_JoinType(0, JoinType.Miter);
                                        locationCurveT4.set_JoinType(1, JoinType.Miter);

                                        locationCurve1.set_JoinType(0, defaults);
                                        locationCurve1.set_JoinType(1, defaultsTwo);

                                        locationCurveT4.set_JoinType(0, BackToDefaults);
                                        locationCurveT4.set_JoinType(1, BackToDefaultsTwo);

                                        // As in the two-wall case, the grid runs from the crossing
                                        // of the two location lines outward through the pick.
                                        XYZ zFieldType = (point - getIntersectionPoint(wall1T4, wallT4)).Normalize();

                                        Line gridLine = Line.CreateBound(point + zFieldType.Multiply(10), point);

                                        Grid gridR = Grid.Create(document, gridLine);
                                        gridR.SetVerticalExtents(0, topExtents);

                                        gridR.ChangeTypeId(currentLinetypeId);

                                        if (setElbowOnGrid)
                                        {
                                            ElementId elementId2 = new FilteredElementCollector(
                                                document,
                                                document.ActiveView.Id).ToElements().Last().Id;
                                            Element element1 = document.GetElement(elementId2);

                                            if (element1 is Grid)
                                            {
                                                Grid gridElb1 = element1 as Grid;

                                                Leader leader = gridElb1.GetLeader(DatumEnds.End1, document.ActiveView);

                                                if (leader == null)
                                                {
                                                    gridElb1.AddLeader(DatumEnds.End1, document.ActiveView);
                                                    leader = gridElb1.GetLeader(DatumEnds.End1, document.ActiveView);
                                                }

                                                leader = CalculateLeader(leader);

                                                gridElb1.SetLeader(DatumEnds.End1, document.ActiveView, leader);
                                            }
                                            else
                                            {
                                                TaskDialog.Show(MultiLan.LocalMultiLan.Instance.Translate("Grid creator error. "),
                                                    MultiLan.LocalMultiLan.Instance.Translate("There's no grid. "));
                                            }
                                        }
                                    }
                                }
                                catch
                                {
                                    // An error here only shows a message; finish is still true, so
                                    // whatever was created before the failure is committed below.
                                    TaskDialog.Show(MultiLan.LocalMultiLan.Instance.Translate("Grid creator error. "),
                                        MultiLan.LocalMultiLan.Instance.Translate("Something went wrong. Try again. "));
                                }
                            }
                            else if (collectedWalls.Count == 0 & finish)
                            {
                                // Runs only when no wall was found, including after the narrower
                                // search for a single wall.
                                TaskDialog.Show(MultiLan.LocalMultiLan.Instance.Translate("Grid creator error. "),
                                    MultiLan.LocalMultiLan.Instance.Translate("You visit big cities in the area which has more than one wall or less than 2 walls aside you. This plugin hasn't got lenses to see so far away."));
                            }
                        }
                        catch (Exception ex)
                        {
                            // The envDebug diagnostic window appears only when the exception
                            // message equals that exact literal.
                            if (ex.Message.ToString() == "Die roll click click!")
                            {
                                envDebug.Show("Comand delevopement error.",
                                    ex.Message.ToString() ?? "", ex.ToString(), true);
                            }

                            // Any exception in the pick body, including a cancelled pick, discards
                            // the pass's changes and ends the command as succeeded.
                            trans.RollBack();

                            return Result.Succeeded;
                        }

                        // Rejected picks were already rolled back, so only accepted picks are
                        // committed, and the loop goes on to the next pick.
                        if (finish)
                        {
                            trans.Commit();
                        }
                    }
                    else
                    {
                        TaskDialog.Show(MultiLan.LocalMultiLan.Instance.Translate("Crazy error!"),
                            MultiLan.LocalMultiLan.Instance.Translate("Wrong view."));

                        return Result.Succeeded;
                    }
                }
            }
            catch (Exception e)
            {
                // Catches failures outside the pick body, such as starting the transaction or
                // reading the view range, and reports the exception message.
                TaskDialog.Show(MultiLan.LocalMultiLan.Instance.Translate("Grid creator error. "), e.Message);
                return Result.Succeeded;
            }

            return Result.Succeeded;
        }

        #endregion
    }
}
