/*
 * Wraps a triangle as a list of three points, builds its edges as iCurve lines and draws them, and
 * turns a Revit face into one such triple per triangle of its mesh.
 */
using Autodesk.Revit.DB;
using Microsoft.VisualBasic;
using System.Collections.Generic;
using FenriTro;

namespace prjUE
{
    public class clTriple
    {
        public List<XYZ> lstOfPoints;

        public clTriple()
        {
            lstOfPoints = new List<XYZ>();
        }

        public iCurve GetiCurve(int idx)
        {

            // Index 2 closes the triangle back to point 0, so indexes 0 to 2 give the three edges;
            // a larger index reads past the three points and throws.
            if (idx == 2)
                return new iCurve(Line.CreateBound(lstOfPoints[idx], lstOfPoints[0]));
            else
                return new iCurve(Line.CreateBound(lstOfPoints[idx], lstOfPoints[idx + 1]));
        }

        public void Draw(Document doc)
        {
            int i = 0;
            do
            {
                GetiCurve(i).Draw(doc, false, null, 0.0);
                i += 1;
            }
            while (i <= 2);
        }

        public static List<clTriple> GetTriplesFromFace(Autodesk.Revit.DB.Face face)
        {
            var triplesList = new List<clTriple>();

            var mesh = face.Triangulate();
            // i is the last triangle index, so a mesh with no triangles gives -1, the loop does
            // not run, and an empty list is returned.
            int i = mesh.NumTriangles - 1;
            for (int i3 = 0; i3 <= i; i3 = checked(i3 + 1))
            {
                MeshTriangle triangle = mesh.get_Triangle(i3);

                if (Information.IsNothing(triangle) == false)
                {
                    var triple = new clTriple();
                    triple.lstOfPoints.Add(triangle.get_Vertex(0));
                    triple.lstOfPoints.Add(triangle.get_Vertex(1));
                    triple.lstOfPoints.Add(triangle.get_Vertex(2));

                    triplesList.Add(triple);
                }
            }

            return triplesList;
        }
    }
}
