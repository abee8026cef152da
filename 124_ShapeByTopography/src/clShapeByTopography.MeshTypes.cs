/*
 * Holds the geometry used in topography meshing: a point paired with a flag, a mesh made of
 * triangles and lines, and a triangle built from curves that gives its corners and a plane through
 * them.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;

namespace ShapeByTopography
{
    public partial class clShapeByTopography : IExternalCommand, Autodesk.Revit.UI.IExternalCommandAvailability
    {
        public class clXYZAndBool {
            public XYZ q;
            public bool isExistEarth;
        }
        public class meshTopo {
            public List<clTriangle> lstMeshTriangle;
            public List<Line> Topolines;

            public meshTopo(List<clTriangle> lstMeshTriangle1, List<Line> Topolines1)
            {
                // These fresh lists are replaced at once, so the mesh keeps the caller's own
                // lists, not copies, and null arguments leave the fields null.
                lstMeshTriangle = new List<clTriangle>();
                Topolines = new List<Line>();
                this.lstMeshTriangle = lstMeshTriangle1;
                this.Topolines = Topolines1;
            }
        }
    }
    public class clTriangle {
        public List<Curve> lstiCurve;

        public clTriangle()
        {
            lstiCurve = new List<Curve>();
        }

        /// <summary>
        /// The corners: the start point of each curve.
        /// </summary>
        public List<XYZ> lstXYZ => lstiCurve.Select(a => a.GetEndPoint(0)).ToList();

        public Plane CreatePlane() { 
            List<XYZ> lstPoint = (from a in lstiCurve
                      select a.GetEndPoint(0)).ToList();

            // Uses only the first three corners, so fewer than three curves makes the indexing
            // throw.
            return Plane.CreateByThreePoints(lstPoint[0], lstPoint[1], lstPoint[2]);
        }
    }
}
