/*
 * Reads a wall's solid faces and removes excluded, duplicate and non-vertical ones. It pairs each
 * remaining face with its first edge loop and a horizontal curve, then drops face records whose
 * curve is cyclic or runs parallel to a reference curve. Faces are matched by hash code, and plan
 * comparisons go through mFunction.XYCompare with a parameter of 5.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Microsoft.Win32;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using prjUE;

namespace prjUE
{
    internal static class mFaces
    {
        /// <summary>
        /// Only the first edge loop of each face is turned into a CurveLoop, with every edge
        /// oriented to follow that face, and any further loops are left out. Results are inserted
        /// at the front, so the output is in reverse order of res.
        /// </summary>
        public static List<ClFaceInfo> GetFaceInfoLst(Document doc, Autodesk.Revit.DB.Wall W, List<Face> res)
        {
            List<ClFaceInfo> lFaceInfo = new List<ClFaceInfo>();
            foreach (Face f in res)
            {
                CurveLoop cl = new CurveLoop();
                foreach (Edge e in (IEnumerable)f.EdgeLoops.Cast<object>().ElementAtOrDefault(0))
                    cl.Append(e.AsCurveFollowingFace(f));
                List<CurveLoop> lcl = new List<CurveLoop>();
                lcl.Insert(0, cl);
                if (lcl.Count > 0)
                {
                    Curve cu = mGeometricG.CurveLoopToHorizontalCurve(W, lcl);
                    ClFaceInfo nfi = new ClFaceInfo(f, cu, lcl, W);
                    lFaceInfo.Insert(0, nfi);
                }
            }
            return lFaceInfo;
        }

        /// <summary>
        /// Cyclic horizontal curves are always removed. When cu is not cyclic, each curve's
        /// direction (start minus end, normalised) is tested against cu's direction and its
        /// reverse, and the face is kept only if neither test matches. For example, with cu along
        /// +X, a face curve along -X matches the reverse and is dropped, while one along +Y is
        /// kept.
        /// </summary>
        public static List<ClFaceInfo> GetFaceInfoNekolinearnii(Document doc, List<ClFaceInfo> lFaceInfo, Curve cu)
        {
            List<ClFaceInfo> lFaceInfoR;
            if (!cu.IsCyclic)
            {
                List<ClFaceInfo> lf2 = new List<ClFaceInfo>();
                foreach (ClFaceInfo fi in lFaceInfo)
                    if (!fi.HorCurve.IsCyclic)
                    {
                        XYZ v0old = (fi.HorCurve.GetEndPoint(0) - fi.HorCurve.GetEndPoint(1)).Normalize();
                        XYZ v1old = (cu.GetEndPoint(0) - cu.GetEndPoint(1)).Normalize();
                        if (!(mFunction.XYCompare(v0old, v1old, 5) | mFunction.XYCompare(v0old, v1old.Negate(), 5)))
                            lf2.Add(fi);
                    }
                lFaceInfoR = lf2;
            }
            else
                lFaceInfoR = lFaceInfo.Where(f => f.HorCurve.IsCyclic == false).ToList();
            return lFaceInfoR;
        }

        /// <summary>
        /// get the faces of the wall's solids, except the excluded ones
        /// </summary>
        /// <param name="w"></param>
        /// <param name="lstExcludeFaces"></param>
        /// <returns></returns>
        public static List<Face> getFaces(Autodesk.Revit.DB.Wall w, List<Face> lstExcludeFaces)
        {
            List<Face> lstFaces = new List<Face>();
            List<Reference> lstRefFaces = new List<Reference>();

            // Non-visible geometry and computed references are requested. Only solids sitting
            // directly in the geometry element are read, because nested geometry instances fail
            // the Solid cast and are skipped.
            Options curOptions = new Options
            {
                IncludeNonVisibleObjects = true,
                ComputeReferences = true
            };
            GeometryElement gE = w.get_Geometry(curOptions);

            foreach (GeometryObject geomObj in gE)
            {
                Solid solid = geomObj as Solid;
                if (solid == null || solid.Faces.Size == 0 || solid.Edges.Size == 0)
                    continue;

                for (int i = 0; i <= checked(solid.Faces.Size - 1); i++)
                {
                    Face pFace = (Face)solid.Faces.Cast<object>().ElementAtOrDefault(i);
                    Reference face_ref = pFace.Reference;
                    // isExclusion stays true for a face that is kept. It turns false when the
                    // face's hash code equals that of any face in lstExcludeFaces, and a null list
                    // excludes nothing.
                    bool isExclusion = true;
                    if (!Information.IsNothing( lstExcludeFaces))
                    {
                        foreach (Face f in lstExcludeFaces)
                        {
                            if (f.GetHashCode() == pFace.GetHashCode())
                                isExclusion = false;
                        }
                    }
                    // A face whose hash code is already in lstFaces is not added again, so repeats
                    // across solids collapse to one entry.
                    if (isExclusion == true)
                    if (!lstFaces.Where(t => t.GetHashCode() == pFace.GetHashCode()).Any())
                        lstFaces.Add(pFace);
                }
            }

            return lstFaces;

        }

        /// <summary>
        /// Both curves pass through mFunction.CurveUp with 0.0, twice when To0 is set. Then all
        /// four endpoint pairings are compared in plan, and the first match returns true.
        /// </summary>
        public static bool IsSharedPoint(Document doc, Curve c1, Curve c2, bool To0 = false)
        {
            Curve curve = mFunction.CurveUp(c1, 0.0, "SharedPoint");
            Curve curve2 = mFunction.CurveUp(c2, 0.0, "SharedPoint");
            if (To0)
            {
                curve = mFunction.CurveUp(curve, 0.0, "IsSharedPoint");
                curve2 = mFunction.CurveUp(curve2, 0.0, "IsSharedPoint");
            }
            if (mFunction.XYCompare(curve.GetEndPoint(0), curve2.GetEndPoint(0), 5))
                return true;
            if (mFunction.XYCompare(curve.GetEndPoint(0), curve2.GetEndPoint(1), 5))
                return true;
            if (mFunction.XYCompare(curve.GetEndPoint(1), curve2.GetEndPoint(0), 5))
                return true;
            if (mFunction.XYCompare(curve.GetEndPoint(1), curve2.GetEndPoint(1), 5))
                return true;
            return false;
        }

        /// <summary>
        /// Keeps planar faces whose normal Z rounds to zero at two decimals: Z = 0.004 is kept,
        /// while Z = 0.006 becomes 0.01 and is dropped. Cylindrical faces are always kept, and
        /// every other face type is dropped by the exact GetType checks.
        /// </summary>
        public static List<Face> RemoveHorFacesFromList(this List<Face> lf)
        {
            int Round0 = 2;
            List<Face> lfR = new List<Face>();
            foreach (Face f in lf)
            {
                if (f.GetType() == typeof(PlanarFace))
                {
                    PlanarFace pf = (PlanarFace)f;
                    if (System.Math.Abs(System.Math.Round(pf.FaceNormal.Z, Round0)) == 0.0)
                        lfR.Add(f);
                }
                if (f.GetType() == typeof(CylindricalFace))
                    lfR.Add(f);
            }
            return lfR;
        }
    }
}
