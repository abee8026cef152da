/*
 * Pairs an element id with a list of points, which the constructor creates empty.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
namespace prjUE
{
    public class clGrid
    {
        public Autodesk.Revit.DB.ElementId Id;
        public List<Autodesk.Revit.DB.XYZ> lstPoint ;
        public clGrid ()
        {
            lstPoint = new List<Autodesk.Revit.DB.XYZ>();
        }
    }
}
