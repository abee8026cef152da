/*
 * Chooses which side face of a current wall, exterior or interior, corresponds to a given
 * reference on a base wall. GetReference checks whether the two walls' curves overlap or have an
 * end on the other within a tolerance, and each hit calls ExtractReference. Near 90 degrees
 * between the walls, that method defers to GetReference90, which decides by point-in-boundary
 * tests. Otherwise it compares orientation tests and swaps the choice for reversed curves. The
 * result lands in the public RCurrent, which the chaining constructor reuses as the next base.
 */
#region Namespaces
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Structure;
#endregion
namespace prjUE
{
    public class clWlallReference
    {
        #region Дипломный проект
        public Wall WCurrent;
        public Reference RCurrent;
        iCurve iWLCCurrent;
        Document doc;
        Wall WBase;
        Reference RBase;
        iCurve iWLCBase;
        /// <summary>
        /// Treats the base wall as its own current wall, so RCurrent equals the base reference
        /// without calling GetReference.
        /// </summary>
        public clWlallReference(Document doc1, Wall WBase1, Reference RBase1)
        {
            doc = doc1;
            WBase = WBase1;
            RBase = RBase1;
            iWLCBase = new iCurve(WBase);
            WCurrent = WBase1;
            RCurrent = RBase1;
            iWLCCurrent = new iCurve(WBase);
        }
        /// <summary>
        /// Uses an earlier object's current wall and chosen reference as the new base, so a
        /// reference can be passed along a sequence of walls.
        /// </summary>
        public clWlallReference(Document doc1, clWlallReference WRBase1, Wall CurrentWall1) : this(doc1, WRBase1.WCurrent, WRBase1.RCurrent, CurrentWall1) { }

        /// <summary>
        /// RCurrent is not assigned here, so it stays null until GetReference finds a match.
        /// </summary>
        public clWlallReference(Document doc1, Wall WBase1, Reference RBase1, Wall CurrentWall1)
        {
            doc = doc1;
            WBase = WBase1;
            RBase = RBase1;
            WCurrent = CurrentWall1;
            iWLCCurrent = new iCurve(WCurrent);
            iWLCBase = new iCurve(WBase);
        }
        public bool GetReference()
        {
            double t = 0;
            // Tolerance is 45% of the thicker wall, e.g. widths 0.5 and 0.8 give 0.8 × 0.45 =
            // 0.36.
            t = Math.Max(WBase.Width, WCurrent.Width) * 0.45;
            Curve RBasecrv = mGeometricG.ReferenceToHorizontalCurve(doc, RBase);
            bool Checked = false;
            // The six tests run independently; ExtractReference may run several times with
            // identical arguments, and the method returns true if any test matched.
            if (iWLCBase.IsCurveInAnotherCurve(iWLCCurrent, t))
            {
                ExtractReference(RBasecrv);
                Checked = true;
            }
            if (iWLCCurrent.IsCurveInAnotherCurve(iWLCBase, t))
            {
                ExtractReference(RBasecrv);
                Checked = true;
            }
            // Endpoint tests cover walls where only one curve's end lies on the other curve.
            if (iWLCBase.IsBelong(iWLCCurrent.StartPoint(), t, false))
            {
                ExtractReference(RBasecrv);
                Checked = true;
            }
            if (iWLCBase.IsBelong(iWLCCurrent.EndPoint(), t, false))
            {
                ExtractReference(RBasecrv);
                Checked = true;
            }
            if (iWLCCurrent.IsBelong(iWLCBase.StartPoint(), t, false))
            {
                ExtractReference(RBasecrv);
                Checked = true;
            }
            if (iWLCCurrent.IsBelong(iWLCBase.EndPoint(), t, false))
            {
                ExtractReference(RBasecrv);
                Checked = true;
            }
            return Checked;
        }
        private void ExtractReference(Curve RBasecrv)
        {
            XYZ BaseVector = iWLCBase.GetVector(true);
            XYZ CurrentVector = iWLCCurrent.GetVector(true);
            double gr = mFunction.RadToGrad(CurrentVector.AngleTo(BaseVector));
            // The angle is rounded to five decimals and must lie strictly between 85 and 95
            // degrees, so 90.000001 counts as perpendicular while exactly 85 does not.
            if (Math.Round(gr, 5, MidpointRounding.AwayFromZero) < 95 & Math.Round(gr, 5, MidpointRounding.AwayFromZero) > 85) GetReference90();
            else
            {
                // Index 0 below assumes the wall has at least one exterior and one interior side
                // face; an empty list throws.
                List<Reference> sr0 = HostObjectUtils.GetSideFaces(WCurrent, ShellLayerType.Exterior).ToList();
                List<Reference> sr1 = HostObjectUtils.GetSideFaces(WCurrent, ShellLayerType.Interior).ToList();

                Curve CurveFirstFace = mGeometricG.ReferenceToHorizontalCurve(doc, sr0[0]);
                // When the curves are reversed, the same orientation result selects the opposite
                // face, so interior and exterior swap between these branches.
                if (iWLCCurrent.IsReversed(iWLCBase))
                {
                    if (mGeometricG.IsRighhtXDirection(doc, iWLCBase.C, RBasecrv, true) == mGeometricG.IsRighhtXDirection(doc, iWLCCurrent.C, CurveFirstFace, true)) RCurrent = sr1[0];
                    else
                    {
                        RCurrent = sr0[0];
                    }
                }
                else
                {
                    if (mGeometricG.IsRighhtXDirection(doc, iWLCBase.C, RBasecrv, true) == mGeometricG.IsRighhtXDirection(doc, iWLCCurrent.C, CurveFirstFace, true)) RCurrent = sr0[0];
                    else
                    {
                        RCurrent = sr1[0];
                    }
                }
            }
        }
        private void GetReference90()
        {
            List<Reference> sr0 = HostObjectUtils.GetSideFaces(WCurrent, ShellLayerType.Exterior).ToList();
            List<Reference> sr1 = HostObjectUtils.GetSideFaces(WCurrent, ShellLayerType.Interior).ToList();
            Curve CurveFirstFace = mGeometricG.ReferenceToHorizontalCurve(doc, sr0[0]);
            List<Curve> lc = new List<Curve>();
            XYZ StartPointCurrent, StartPointBase, EndPointCurrent, EndPointBase;
            // Orders each wall's endpoints so the start is the one nearer the other wall, pairing
            // near ends with near ends and far with far.
            if (iWLCBase.Distance(iWLCCurrent.StartPoint()) < iWLCBase.Distance(iWLCCurrent.EndPoint()))
            {
                StartPointCurrent = iWLCCurrent.StartPoint();
                EndPointCurrent = iWLCCurrent.EndPoint();
            }
            else
            {
                StartPointCurrent = iWLCCurrent.EndPoint();
                EndPointCurrent = iWLCCurrent.StartPoint();
            }
            if (iWLCCurrent.Distance(iWLCBase.StartPoint()) < iWLCCurrent.Distance(iWLCBase.EndPoint()))
            {
                StartPointBase = iWLCBase.StartPoint();
                EndPointBase = iWLCBase.EndPoint();
            }
            else
            {
                StartPointBase = iWLCBase.EndPoint();
                EndPointBase = iWLCBase.StartPoint();
            }

            lc.Add(iWLCBase.C);
            lc.Add(iWLCCurrent.C);
            // Connecting segments join the paired ends; each is added only when XYCompare reports
            // its two points as different.
            if (!mFunction.XYCompare(StartPointCurrent, StartPointBase)) 
                lc.Add(new iCurve(StartPointCurrent, StartPointBase).C);
            if (!mFunction.XYCompare(EndPointCurrent, EndPointBase))
                lc.Add(new iCurve(EndPointCurrent, EndPointBase).C);
            XYZ CP = mGeometricG.NiC(mGeometricG.ReferenceToHorizontalCurve(doc, RBase)).MidPoint();
            XYZ FP = mGeometricG.NiC(CurveFirstFace).MidPoint();
            // Both probes inside or both outside the boundary selects the exterior face; one
            // inside and one outside selects the interior face.
            if (mGeometricG.isPointInsideCurveList(doc, CP, lc))
            {
                if (mGeometricG.isPointInsideCurveList(doc, FP, lc)) RCurrent = sr0[0];
                else
                {
                    RCurrent = sr1[0];
                }
            }
            else
            {
                if (mGeometricG.isPointInsideCurveList(doc, FP, lc)) RCurrent = sr1[0];
                else
                {
                    RCurrent = sr0[0];
                }
            }
        }
        #endregion
    }
}
