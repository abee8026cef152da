/*
 * Groups Revit curves into chains where one curve's end point meets the next curve's start point
 * within 0.003. OrderCurves indexes every curve's bounding box in an R-tree once, then repeatedly
 * queries a small box around the current chain's open end to find candidates. The chain is grown
 * forward from its last curve, then backward from its first. When neither end can grow, the chain
 * is closed and a new one starts from any remaining curve. Curves are never reversed, so two
 * curves whose ends touch end-to-end land in separate chains.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

using RTree;
using Rectangle = RTree.Rectangle;

namespace InsertCivilData.Common
{
    public class GeomUtils
    {
        public IList<IList<Curve>> OrderCurves(IList<Curve> iniCurves)
        {
            // Lists of zero or one curve are returned unchanged inside a single chain, so an empty
            // input yields one empty chain.
            if ( iniCurves.Count < 2 ) return new List<IList<Curve>>() { iniCurves };
            // Holds the curves not yet placed in any chain; HashSet enumeration order decides
            // which curve seeds each chain.
            var restCurves = new HashSet<Curve>( iniCurves );
            IList<IList<Curve>> chains = new List<IList<Curve>>();
            IList<Curve> curOrderedCurves = new List<Curve>();
            var rtree = CreateRtreeFromCurves( iniCurves.ToList() );
            curOrderedCurves.Add( restCurves.First() );
            restCurves.Remove( curOrderedCurves.First() );
            while ( restCurves.Count > 0 )
            {
                Curve nextCurve;
                var curC = curOrderedCurves.Last();
                var endPoint = curC.GetEndPoint( 1 );
                // The query box is only 0.003 around the point, while curve boxes were padded by
                // 0.1, so candidates come from curves passing near the end point and are then
                // filtered by exact start-point distance.
                Rectangle rect = GetRectangleFromPoints( new List<XYZ> { endPoint }, 0.003 );
                //ищем следующую кривую
                nextCurve = rtree.Intersects( rect ).Where( x => restCurves.Contains( x ) )
                                 .Select( s => ( s, d: s.GetEndPoint( 0 ).DistanceTo( endPoint ) ) )
                                 .Where( x => x.d < 0.003 ).DefaultIfEmpty().Aggregate( ( x, y ) => ( x.d < y.d ) ? x : y ).Item1;
                if ( nextCurve != null )
                {
                    curOrderedCurves.Add( nextCurve );
                    restCurves.Remove( nextCurve );
                    continue;
                }

                //смотрим в обратном направлении
                endPoint = curOrderedCurves.First().GetEndPoint( 0 );
                rect = GetRectangleFromPoints( new List<XYZ> { endPoint }, 0.003 );
                nextCurve = rtree.Intersects( rect ).Where( x => restCurves.Contains( x ) )
                                 .Select( x => ( x, d: x.GetEndPoint( 1 ).DistanceTo( endPoint ) ) )
                                 .Where( x => x.d < 0.003 ).DefaultIfEmpty().Aggregate( ( x, y ) => ( x.d < y.d ) ? x : y ).Item1;
                if ( nextCurve != null )
                {
                    curOrderedCurves.Insert( 0, nextCurve );
                    restCurves.Remove( nextCurve );
                    continue;
                }

                if ( nextCurve == null ) //достигли краёв, останавливаем цепочку
                {
                    chains.Add( curOrderedCurves );
                    curOrderedCurves = new List<Curve>();
                    // The next chain is seeded with an arbitrary leftover curve, which is then
                    // extended in both directions.
                    var item = restCurves.First();
                    curOrderedCurves.Add( item );
                    restCurves.Remove( item );
                }
            }

            // The chain in progress when the loop exits is added here; inside the loop chains are
            // added only when a new one begins.
            chains.Add( curOrderedCurves );
            return chains;
        }

        private RTree<Curve> CreateRtreeFromCurves( IList<Curve> curveList, double tolerance = 0.1 )
        {
            var rtree = new RTree<Curve>();
            foreach ( var curve in curveList )
            {
                Rectangle rect = GetRectangleFromCurve( curve, tolerance );
                rtree.Add( rect, curve );
            }

            return rtree;
        }

        private Rectangle GetRectangleFromPoints( IList<XYZ> points, double tolerance = 0.1 )
        {
            var xmin = points.Min( s => s.X ) - tolerance;
            var xmax = points.Max( s => s.X ) + tolerance;
            var ymin = points.Min( s => s.Y ) - tolerance;
            var ymax = points.Max( s => s.Y ) + tolerance;
            var zmin = points.Min( s => s.Z ) - tolerance;
            var zmax = points.Max( s => s.Z ) + tolerance;
            // Coordinates are narrowed to float for the R-tree, so large coordinates lose
            // precision well above the 0.003 match distance.
            return new Rectangle( (float) xmin, (float) ymin, (float) xmax, (float) ymax, (float) zmin, (float) zmax );
        }

        private Rectangle GetRectangleFromCurve( Curve curve, double tolerance = 0.1 )
        {
            // The box is built from the tessellated vertices, so it covers the curve's sampled
            // shape and not just its end points.
            IList<XYZ> vertices = curve.Tessellate();
            return GetRectangleFromPoints( vertices, tolerance );
        }
    }
}
