using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using PasteCurb.Services;
using RTree;
using Rectangle = RTree.Rectangle;

namespace PasteCurb.Common.Comparers.RTreeLineComparerNS
{
	/// <summary>
	/// Сравнивает две линии по ее свойствам. Работает по принципу пространственного поиска с помощью рассчета BoundingBox. 
	/// R-Tree Algorithm (алгоритм пространственного поиска линий)
	/// https://habr.com/en/post/125817/
	/// </summary>
    public class RTreeLineComparer
    {
	    /// <summary>
	    /// Keeps only lines that lie within no other line: a later line that contains or lies in a
	    /// kept line removes it and is not added, so an edge shared by two mesh triangles drops out.
	    /// </summary>
	    public static IList<Line> Distinct(IList<Line> curveList, Document doc)
        {
            var rTree = new RTree<Line>();
            var collectionToReturn = new List<Line>();
            foreach (var xCurve in curveList)
            {
                var boundingBox = GetRectangle(xCurve);
                // Candidate existing lines are those whose expanded boxes overlap this one.
                var collection = rTree.Contains(boundingBox)
                                      .Union(rTree.Intersects(boundingBox))
                                      .ToList()
                                      .Where(
                                             xLineExist =>
                                                 LineContains(xCurve,
                                                               xLineExist))
                                      .ToList();
                // A later line that is collinear with a kept line it meets, one containing the other,
                // removes the kept line and is not added itself.
                if (collection.Any())
                {
                    collectionToReturn = collectionToReturn.Except(collection)
                                                           .ToList();
                }
                else
                {
                    rTree.Add(boundingBox, xCurve);
                    collectionToReturn.Add(xCurve);
                }
            }

            return collectionToReturn;
        }

        private static Rectangle GetRectangle(Line xCurve)
        {
            var pnts = Enumerable.Range(0, 2)
                                 .Select(it => xCurve.GetEndPoint(it))
                                 .ToList();
            // Boxes are padded by 0.1 in each axis, so axis-aligned lines still get a non-zero
            // volume, e.g. from x 0 to 0 the box becomes -0.1 to 0.1.
            var xMin = pnts.Min(it => it.X) - 0.1;
            var xMax = pnts.Max(it => it.X) + 0.1;
            var yMin = pnts.Min(it => it.Y) - 0.1;
            var yMax = pnts.Max(it => it.Y) + 0.1;
            var zMin = pnts.Min(it => it.Z) - 0.1;
            var zMax = pnts.Max(it => it.Z) + 0.1;
            var bbox = new Rectangle((float)xMin, (float)yMin, (float)xMax, (float)yMax, (float)zMin, (float)zMax);
            return bbox;
        }
        
        /// <summary>
        /// True when both end points of the shorter line lie on the longer one; with equal lengths
        /// the second line counts as the longer.
        /// </summary>
        private static bool LineContains(Line shape, Line intervalToCheck)
        {
            var longer = shape.Length > intervalToCheck.Length ? shape : intervalToCheck;
            var other = new List<Line> {shape, intervalToCheck}.Except(new List<Line> {longer})
                                                               .First();
            return Enumerable.Range(0, 2).Select(it => other.GetEndPoint(it))
                             .ToList()
                             .All(it => it.IsOnLine(longer));
        }
    }
}
