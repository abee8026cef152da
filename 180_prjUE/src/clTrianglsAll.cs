/*
 * Keeps a list of triangles, each given as three edge lines, and tests a candidate edge against
 * them. isTouchTriangleInPlace collects the triangles that have an edge with the same two
 * endpoints as the line, in either direction. Only when exactly two triangles share it does it use
 * GetOppositePoint to join their far vertices, then asks GeomUtils for points shared by that
 * joining line and the edge.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

using prjUE;

namespace prjUE
{
    public class clTrianglsAll
    {
        public List<clTrianglOne> Triangls;

        public clTrianglsAll()
        {
            Triangls = new List<clTrianglOne>();
        }

        public bool isTouchTriangleInPlace(Document doc, Line ln, int k)
        {
            var P0 = ln.GetEndPoint(0);
            var P1 = ln.GetEndPoint(1);

            // In C# & binds tighter than |, so this is an OR of six endpoint pairs: two per edge,
            // one for each direction. Both operators are non-short-circuit, so every XYZCompare
            // call runs for each triangle.
            var trlls = Triangls.Where(nn => mFunction.XYZCompare(nn.l0.GetEndPoint(0), P0, 5) == true & mFunction.XYZCompare(nn.l0.GetEndPoint(1), P1, 5) == true | mFunction.XYZCompare(nn.l0.GetEndPoint(0), P1, 5) == true & mFunction.XYZCompare(nn.l0.GetEndPoint(1), P0, 5) == true | mFunction.XYZCompare(nn.l1.GetEndPoint(0), P0, 5) == true & mFunction.XYZCompare(nn.l1.GetEndPoint(1), P1, 5) == true | mFunction.XYZCompare(nn.l1.GetEndPoint(0), P1, 5) == true & mFunction.XYZCompare(nn.l1.GetEndPoint(1), P0, 5) == true | mFunction.XYZCompare(nn.l2.GetEndPoint(0), P0, 5) == true & mFunction.XYZCompare(nn.l2.GetEndPoint(1), P1, 5) == true | mFunction.XYZCompare(nn.l2.GetEndPoint(0), P1, 5) == true & mFunction.XYZCompare(nn.l2.GetEndPoint(1), P0, 5) == true).Select(nn => nn);

            // =====================================================
            var trlstrue = new List<clTrianglOne>();
            trlstrue = trlls.ToList();
            // ..............................................
            if (trlstrue.Count == 2)
            {
                var P00 = GetOppositePoint(trlstrue[0], P0, P1);
                var P11 = GetOppositePoint(trlstrue[1], P0, P1);
                var lnnn = Line.CreateBound(P00, P11);
                var pntss = new List<XYZ>();

                // VersionNumber is parsed as an integer to choose the GeomUtils routine, using the
                // older one for values below 2027.
                int UIDocument = Convert.ToInt32(doc.Application.VersionNumber);

                if (UIDocument < 2027)
                    pntss = GeomUtils.GetCurvesPointsOld(lnnn, ln);
                else
                    pntss = GeomUtils.GetCurvesPointsNew(lnnn, ln);

                // ............................................
                if (pntss.Any())
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Scans the six edge endpoints in order (l0 start and end, then l1, then l2) and returns
        /// the first that matches neither p0 nor p1 under XYZCompare. For a triangle containing the
        /// edge, that point is its third vertex; if all six match, it returns null.
        /// </summary>
        public XYZ GetOppositePoint(clTrianglOne tr, XYZ p0, XYZ p1)
        {
            XYZ retPnt = null;


            if (mFunction.XYZCompare(tr.l0.GetEndPoint(0), p0, 5) == false && mFunction.XYZCompare(tr.l0.GetEndPoint(0), p1, 5) == false)
                retPnt = tr.l0.GetEndPoint(0);
            else if (mFunction.XYZCompare(tr.l0.GetEndPoint(1), p0, 5) == false && mFunction.XYZCompare(tr.l0.GetEndPoint(1), p1, 5) == false)
            {
                retPnt = tr.l0.GetEndPoint(1);
            }
            else if (mFunction.XYZCompare(tr.l1.GetEndPoint(0), p0, 5) == false && mFunction.XYZCompare(tr.l1.GetEndPoint(0), p1, 5) == false)
            {
                retPnt = tr.l1.GetEndPoint(0);
            }
            else if (mFunction.XYZCompare(tr.l1.GetEndPoint(1), p0, 5) == false && mFunction.XYZCompare(tr.l1.GetEndPoint(1), p1, 5) == false)
            {
                retPnt = tr.l1.GetEndPoint(1);
            }
            else if (mFunction.XYZCompare(tr.l2.GetEndPoint(0), p0, 5) == false && mFunction.XYZCompare(tr.l2.GetEndPoint(0), p1, 5) == false)
            {
                retPnt = tr.l2.GetEndPoint(0);
            }
            else if (mFunction.XYZCompare(tr.l2.GetEndPoint(1), p0, 5) == false && mFunction.XYZCompare(tr.l2.GetEndPoint(1), p1, 5) == false)
            {
                retPnt = tr.l2.GetEndPoint(1);
            }

            return retPnt;
        }
    }  // Public Class clTrianglsAll
}
