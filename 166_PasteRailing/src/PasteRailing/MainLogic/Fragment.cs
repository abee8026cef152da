/*
 * Represents one wall's railing path segment with its two endpoints, and finds which segments of
 * other walls touch each end. Endpoints match within a fixed 0.001 in X and Y, and within the
 * shared alignment tolerance in Z. FindJoins must be given the complete fragment list, after every
 * fragment exists, since join0 and join1 are filled from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace PasteRailing.MainLogic
{
    public class Fragment
    {
        /// <summary>
        /// The tuple is ordered start point, end point, path curve, face flag.
        /// </summary>
        public Fragment(long wallId, (XYZ, XYZ, Curve, bool) height_pathCurve)
        {
            this.wallId = wallId;

            path = height_pathCurve.Item3;
            end0 = height_pathCurve.Item1;
            end1 = height_pathCurve.Item2;

            IsGoodFace = height_pathCurve.Item4;
        }

        public long wallId;
        public Curve path;
        public Face face;

        public XYZ end0;
        public XYZ end1;

        public bool IsGoodFace;

        double tol_XY = 0.001;
        double tol_Z = ToleranceSettings.AlignmentTolerance;

        public List<Fragment> join0 = new List<Fragment>();//Connections at the initial end
        public List<Fragment> join1 = new List<Fragment>();//Connections at the destination end

        bool isEqualEnds(XYZ a, XYZ b)
        {
            return Math.Abs(a.X - b.X) < tol_XY &&
                    Math.Abs(a.Y - b.Y) < tol_XY &&
                    Math.Abs(a.Z - b.Z) < tol_Z;
        }

        /// <summary>
        /// Replaces both join lists on every call. Fragments with the same wallId never join, which
        /// also excludes this fragment itself. Example: if this fragment's end1 is at (10,0,0) and
        /// another wall's end0 is at (10.0004,0,0), they differ by less than 0.001, so that
        /// fragment goes into join1.
        /// </summary>
        public void FindJoins(List<Fragment> allFragments)
        {
            join0 = allFragments.Where(isConnect0).ToList();
            join1 = allFragments.Where(isConnect1).ToList();
        }

        //Check - connect to any fragment at the initial end
        bool isConnect0(Fragment fr)
        {
            return fr.wallId != wallId &&
                    (   isEqualEnds(fr.end0, end0) ||
                        isEqualEnds(fr.end1, end0)
                    );
        }

        //Check - connect to any fragment at ending
        bool isConnect1(Fragment fr)
        {
            return fr.wallId != wallId &&
                    (   isEqualEnds(fr.end0, end1) ||
                        isEqualEnds(fr.end1, end1)
                    );
        }

        /// <summary>
        /// Returns 0 when the point matches the start, 1 when it matches the end, and -1 otherwise.
        /// If the point matches both ends, 0 wins.
        /// </summary>
        public int isJoint(XYZ end)
        {
            if (isEqualEnds(end, end0))
            {
                return 0;
            }
            else if (isEqualEnds(end, end1))
            {
                return 1;
            }
            else return -1;
        }
    }
}
