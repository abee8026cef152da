/*
 * Removes near-duplicate points and answers nearest-point queries by storing points in an RTree of
 * boxes sized by a tolerance. InitialiseAndDistinct must run first: it builds the tree and sets
 * the flat mode that later GetRect calls read. In flat mode elevation is ignored both in the boxes
 * and in the distance test.
 */
using CurveDrawerNS.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;

namespace CurveDrawerNS.Entities.Common.XYZComparerNS
{

    public class RTreeXYZComparer : IRTreeXYZComparer
    {
        /// <summary>
        /// Built by InitialiseAndDistinct and holds only the points it kept; Nearest searches this
        /// tree.
        /// </summary>
        private RTree<XYZ> m_tree;
        private bool m_isFlat;

        public RTreeXYZComparer()
        {
        }

        public IList<XYZ> InitialiseAndDistinct(IList<XYZ> points, double tolerance, bool isFlat)
        {
            // Set before GetRect is called, because GetRect reads this field.
            m_isFlat = isFlat;
            var distinctedPoints = new List<XYZ>();
            m_tree = new RTree<XYZ>();
            for (int j = 0; j < points.Count; j++)
            {
                var p = points[j];
                var rect = GetRect(p, tolerance);
                // Keeps the first of any cluster: with tolerance 0.1, (0,0,0) is kept and a later
                // (0.05,0,0) is skipped since 0.05 < 0.1.
                if (m_tree.Intersects(rect).Any(o => IsEquals(p, o, isFlat, tolerance)))
                    continue;
                m_tree.Add(rect, p);
                distinctedPoints.Add(p);
            }

            return distinctedPoints;
        }

        private bool IsEquals(XYZ x, XYZ y, bool isFlat, double tolerance)
        {
            // Flat comparison sets both elevations to 0, so points differing only in Z count as
            // equal.
            var a = isFlat ? GeomUtils.SetElevation(x, 0) : x;
            var b = isFlat ? GeomUtils.SetElevation(y, 0) : y;
            return ( a.DistanceTo(b) < tolerance );
        }

        public XYZ Nearest(XYZ point, double tolerance)
        {
            var rect = GetRect(point, tolerance);
            var rectangleInfo = m_tree.Intersects(rect);
            if (!rectangleInfo.Any())
                return null;
            // The query box is square, so the nearest result can lie up to tolerance·√2 away; a
            // stored point equal to the query is excluded, giving null if it is the only hit.
            var nearest =
                rectangleInfo.Where(x => !x.Equals(point)).OrderBy(x => x.DistanceTo(point)).FirstOrDefault();
            return nearest;
        }

        private RTree.Rectangle GetRect(XYZ p, double tolerance)
        {
            // Coordinates are cast to float for the tree; in flat mode every box spans Z 0 to 1,
            // so boxes overlap in Z.
            var rect = new RTree.Rectangle(
                (float)( p.X - tolerance ),
                (float)( p.Y - tolerance ),
                (float)( p.X + tolerance ),
                (float)( p.Y + tolerance ),
                m_isFlat ? 0 : (float) ( p.Z - tolerance ),
                m_isFlat ? 1 : (float) ( p.Z + tolerance ));
            return rect;
        }
    }
}
