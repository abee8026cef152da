/*
 * Geometry helpers for placing a railing on a wall. They find the upward-facing top faces of the
 * wall's largest solid, and they thin ordered point sequences by dropping middle points. A middle
 * point is dropped when its incoming and outgoing segments make nearly the same angle with the
 * vertical Z axis. Both filters treat angles within one degree as equal, after converting from
 * Revit's internal radians to degrees. Thresholds come from static fields on Menu, read at each
 * call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using PasteRailing.Common;
using PasteRailing.MainLogic;

namespace PasteRailing.Geometry
{
    internal static class GeometryFunctions
    {
        public static List<Face> GetTopFaces(Wall wall)
        {
            IEnumerable<Solid> solids = wall.get_Geometry(new Options
            {
                ComputeReferences = true,
                IncludeNonVisibleObjects = true
            }).OfType<Solid>();
            // Only the largest-volume solid is searched. A wall with no solid geometry yields an
            // empty list.
            var mainSolid = solids.OrderByDescending(x => x.Volume).FirstOrDefault();
            if (mainSolid == null) return new List<Face>();

            List<Face> faces1 = mainSolid.Faces.Cast<Face>().ToList();
            // The interior and exterior side faces from HostObjectUtils are subtracted, so the
            // wall's main vertical sides never count as top faces.
            List<Face> faces2 = new List<ShellLayerType> { ShellLayerType.Interior, ShellLayerType.Exterior }
                .SelectMany(x => HostObjectUtils.GetSideFaces(wall, x).Select(reference => wall.GetGeometryObjectFromReference(reference) as Face)).ToList();

            List<Face> faces = faces1.Except(faces2).ToList();

            var topFaces = new List<Face>();
            
            foreach (var face in faces)
            {
                // The normal is sampled only at UV (0,0). This is exact for planar faces but only
                // a single sample for curved ones.
                XYZ normal = face.ComputeNormal(new UV());
                // A Z component of at least 0.5 means the face is within 60 degrees of straight
                // up. For example, normal (0, 0.6, 0.8) passes if Menu.minTopFaceNormal is at most
                // 0.8.
                if(Math.Round(normal.Z, 4) < 0.5) continue;
                if (!(Math.Round(normal.Z, 4) >= Menu.minTopFaceNormal)) continue;
                topFaces.Add(face);
            }

            HashSet<Face> hashSet = topFaces.ToHashSet();
            return hashSet.ToList();
        }

        /// <summary>
        /// Lists of three or fewer points are returned unchanged. Otherwise each interior point
        /// whose two segments differ by at most one degree of slope is removed, and the endpoints
        /// are always kept.
        /// </summary>
        public static List<XYZ> ExtraFilterPoints(List<XYZ> points)
        {
            if (points.Count > 3)
            {
                List<XYZ> pointsToRemove = new List<XYZ>();
                double angle = 0;
                double angle2 = 0;
                bool isWallEdgePoint = false;
                for (int i = 1; i <  points.Count - 1; i++)
                {
                    // Example: (0,0,0)→(1,0,0) is 90 degrees from Z and (1,0,0)→(2,0,1) is 45
                    // degrees, a 45-degree difference, so (1,0,0) stays. Only the angle to Z is
                    // compared, not the horizontal heading.
                    angle2 = UnitUtils.ConvertFromInternalUnits(points[i+1].Subtract(points[i]).Normalize().AngleTo(XYZ.BasisZ), UnitTypeId.Degrees);
                    angle = UnitUtils.ConvertFromInternalUnits(points[i].Subtract(points[i-1]).Normalize().AngleTo(XYZ.BasisZ), UnitTypeId.Degrees);
                    double diff = Math.Abs(angle - angle2);
                    isWallEdgePoint = diff <= 1;
                    
                    if(isWallEdgePoint)
                        pointsToRemove.Add(points[i]);
                }
                // Removal is deferred until after the loop, so every angle uses the original
                // neighbours.
                points = points.Except(pointsToRemove).ToList();
            }
            return points;
        }

        public static List<(bool, List<(double, XYZ)>)> ExtraFilterFacePoints(List<(bool, List<(double, XYZ)>)> facePoints)
        {
            if (!facePoints.Any())
                return new List<(bool, List<(double, XYZ)>)>();

            // Entries with fewer than two points are dropped before comparison. Only each entry's
            // first point is used for the slope test.
            facePoints = facePoints.Where(x => x.Item2.Count > 1).ToList();
            
            for (int i = 1; i < facePoints.Count - 1; i++)
            {
                var previousFacePoints = facePoints[i - 1];
                var currentFacePoints = facePoints[i];
                var nextFacePoints = facePoints[i + 1];

                var angle = UnitUtils.ConvertFromInternalUnits(currentFacePoints.Item2.First().Item2.Subtract(previousFacePoints.Item2.First().Item2).Normalize().AngleTo(XYZ.BasisZ), UnitTypeId.Degrees);
                var angle2 = UnitUtils.ConvertFromInternalUnits(nextFacePoints.Item2.First().Item2.Subtract(currentFacePoints.Item2.First().Item2).Normalize().AngleTo(XYZ.BasisZ), UnitTypeId.Degrees);

                double diff = Math.Abs(angle - angle2);
                bool isWallEdgePoint = diff <= 1;
                
                if (isWallEdgePoint)
                {
                    // On a match, the previous entry is replaced by a span from its first point to
                    // the next entry's last point, and the current and next entries are removed.
                    facePoints[i - 1] = (previousFacePoints.Item1, new List<(double, XYZ)>
                    {
                        previousFacePoints.Item2.First(), nextFacePoints.Item2.Last()
                    });

                    // Decrementing here cancels the loop increment. The merged entry then becomes
                    // the previous entry for the element that followed the removed ones.
                    --i;
                    facePoints.Remove(nextFacePoints);
                    facePoints.Remove(currentFacePoints);
                }
            }

            // With exactly five entries left, the first and last entries' own slopes are compared.
            // If they match, everything collapses into one span.
            if (facePoints.Count.Equals(5))
            {
                var previousFacePoints = facePoints.First();
                var nextFacePoints = facePoints.Last();
                
                var startAngle = UnitUtils.ConvertFromInternalUnits(previousFacePoints.Item2.Last().Item2.Subtract(previousFacePoints.Item2.First().Item2).Normalize().AngleTo(XYZ.BasisZ), UnitTypeId.Degrees);
                var endAngle = UnitUtils.ConvertFromInternalUnits(nextFacePoints.Item2.Last().Item2.Subtract(nextFacePoints.Item2.First().Item2).Normalize().AngleTo(XYZ.BasisZ), UnitTypeId.Degrees);

                var diff = Math.Abs(startAngle - endAngle);
                bool isWallEdgePoint = diff <= 1;
                if (isWallEdgePoint)
                {
                    previousFacePoints = (previousFacePoints.Item1, new List<(double, XYZ)>
                    {
                        previousFacePoints.Item2.First(), nextFacePoints.Item2.Last()
                    });

                    facePoints = new List<(bool, List<(double, XYZ)>)>
                        { previousFacePoints };
                }
            }

            return facePoints;
        }

        
        /// <summary>
        /// X and Y must agree within 0.001 internal units. Z may differ by less than
        /// Menu.maxHeightDifferenceFeet.
        /// </summary>
        public static bool IsEqual(XYZ point1, XYZ point2)
        {
            if (Math.Abs(point1.X - point2.X) < 0.001)
            {
                if (Math.Abs(point1.Y - point2.Y) < 0.001)
                {
                    if (Math.Abs(point1.Z - point2.Z) < Menu.maxHeightDifferenceFeet)
                    {
                        return true;   
                    }
                }
            }

            return false;
        }
    }
}
