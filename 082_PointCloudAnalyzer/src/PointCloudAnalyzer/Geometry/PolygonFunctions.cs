using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PointCloudAnalyzer.Geometry
{
    public static class PolygonFunctions
    {
        // Compute the quadrant number of a relative to b.
        //
        // Quadrants are numbered counter-clockwise
        private static int GetQuad( XYZ a, XYZ b )
        {
            // Points exactly level or aligned with b fall into quadrants 1 or 2, so boundary cases
            // lean toward those.
            if ( a.X > b.X )
            {
                return ( a.Y > b.Y ) ? 0 : 3;
            }
            return ( a.Y > b.Y ) ? 1 : 2;
        }

        // Calculate the intersection of a horizontal line
        // with another line defined by two points. 
        private static double XIntersection( XYZ a, XYZ b, double y )
        {
            // Divides by a.Y - b.Y; only reached for quad changes of ±2, which need the two points
            // on opposite sides vertically.
            return b.X - ( b.Y - y ) * ( ( a.X - b.X ) / ( a.Y - b.Y ) );
        }

        // Compute the orientation value to indicate whether 
        // a line segment crosses the horizontal from positive to negative.
        // When the lines continue away from the horizontal axis, the
        // quadrant is unchanged
        private static void GetOrientation( ref int quad, XYZ a, XYZ b, XYZ point )
        {
            switch ( quad )
            {
                // A step of 3 is one quarter-turn clockwise going past quadrant 0/3, so it counts
                // as -1.
                case 3:
                    quad = -1;
                    return;
                case -3:
                    quad = 1;
                    return;
                // A jump of two quadrants is ambiguous; the side the edge crosses the horizontal
                // line on decides its sign.
                case -2:
                case 2:
                    // Only need to consider this intersection 
                    // if the intersection's x > the point's x
                    if ( point.X < XIntersection( a, b, point.Y ) )
                    {
                        quad = -quad;
                    }
                    return;
            }
            // quad unchanged
        }

        // Return true if the point is inside the polygon
        public static bool PolygonContains( XYZ point, List<XYZ> polygon )
        {
            if ( polygon == null || polygon.Count < 3 )
            {
                return false;
            }
            // Starts from the first vertex so the loop, closing with the wrap-around edge, sums a
            // full circuit.
            int prevQuad = GetQuad( polygon.First(), point );
            int totalRotation = 0;
            int i = 0;
            while ( i < polygon.Count )
            {
                var a = polygon[i];
                // The modulo closes the polygon by pairing the last vertex with the first.
                var b = polygon[ ( i + 1 ) % polygon.Count ];
                // get quadrant of b with the center at the new point
                int currentQuad = GetQuad( b, point );
                // get orientation between this quad and the last
                int quadOrientation = currentQuad - prevQuad;
                GetOrientation( ref quadOrientation, a, b, point );

                // add rotation values together
                totalRotation += quadOrientation;
                prevQuad = currentQuad;
                i++;
            }
            // Winding of ±4 quarter-turns means one full turn around the point; 0 means outside. Z
            // is ignored throughout.
            return ( totalRotation == 4 || totalRotation == -4 );
        }
    }
}
