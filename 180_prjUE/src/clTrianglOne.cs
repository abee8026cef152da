/*
 * Holds the three edges of one triangle as Revit lines.
 */
using Autodesk.Revit.DB;

namespace prjUE
{
    public class clTrianglOne
    {
        public Line l0;
        public Line l1;
        public Line l2;
    }
}
