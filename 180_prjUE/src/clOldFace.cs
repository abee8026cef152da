/*
 * Records a face with its wall id, material, origin and split pieces. For Hermite faces it also
 * keeps the control points, so that another face can later be matched by comparing points.
 * GetOrigin gives an origin only for planar and cylindrical faces, GetHSPoints fills the point
 * list, and IsEqual compares a list against it.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
namespace prjUE
{
    public class clOldFace
    {
        public Autodesk.Revit.DB.ElementId WallId;
        public Autodesk.Revit.DB.Face fac;
        public Autodesk.Revit.DB.ElementId oldMaterialId;
        public Autodesk.Revit.DB.XYZ Origin;
        public List<Autodesk.Revit.DB.XYZ> HFPoints;
        public bool isPaint;
        public List<clFaceSplitter> lofSF;

        public clOldFace()
        {
            this.HFPoints = new List<Autodesk.Revit.DB.XYZ>();
            this.isPaint = false;
            this.lofSF = new List<clFaceSplitter>();
        }

        public static Autodesk.Revit.DB.XYZ GetOrigin(Autodesk.Revit.DB.Face fac)
        {
            var fType = (fac.GetType());
            // The check is an exact type comparison, so a subclass of one of these face types
            // falls through to null.
            if (fType == typeof(PlanarFace))
            {
                var pFace = (Autodesk.Revit.DB.PlanarFace)fac;
                return pFace.Origin;
            }
            else
                if (fType == typeof(CylindricalFace))
            {
                var pFace = (Autodesk.Revit.DB.CylindricalFace)fac;
                return pFace.Origin;
            }
            else
                if (fType == typeof(HermiteFace))
            {
                var pFace = (Autodesk.Revit.DB.HermiteFace)fac;
                return null ;
            }
            return null;
        }

        public void GetHSPoints(Autodesk.Revit.DB.Face fac)
        {
            // The cast throws for any face that is not a HermiteFace. Points are appended, so a
            // second call repeats them in the list.
            var sFace = (Autodesk.Revit.DB.HermiteFace)fac;
            var pntCount = sFace.Points.Count - 1;
            for (var i = 0; i <= pntCount; i += 1)
                HFPoints.Add(sFace.Points[i]);
        }

        public bool IsEqual(List< Autodesk.Revit.DB.XYZ > pnts )
        {
            if (pnts.Count != HFPoints.Count)
                return false;
            var pntCount = pnts.Count - 1;
            for (var i = 0; i <= pntCount; i += 1)
                if (pnts[i].DistanceTo(HFPoints[i]) > 0.0001)
                    return false;
            return true;
        }
    }
}
