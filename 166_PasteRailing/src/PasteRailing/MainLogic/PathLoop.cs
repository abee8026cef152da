/*
 * Accumulates a chain of railing path curves in a CurveLoop, keeping for each curve the host wall
 * id and its two endpoints in parallel lists. End tells whether a point touches either end of the
 * most recently added curve, using the same tolerances as Fragment.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PasteRailing.MainLogic
{
    public class PathLoop
    {
        //Create new PathLoop from fragment
        public PathLoop(Fragment seed)
        {
            path.Append(seed.path);
            hosts.Add(seed.wallId);
            end0.Add(seed.end0);
            end1.Add(seed.end1);
        }

        /// <summary>
        /// Stores the given instances as they are, so later appends through this loop also change
        /// the caller's lists and CurveLoop.
        /// </summary>
        public PathLoop(CurveLoop path, List<long> hosts, List<XYZ> end0, List<XYZ> end1)
        {
            this.path = path;
            this.hosts = hosts;
            this.end0 = end0;
            this.end1 = end1;
        }
        public PathLoop((long, Curve, XYZ, XYZ) curve)
        {
            path.Append(curve.Item2);
            hosts.Add(curve.Item1);
            end0.Add(curve.Item3);
            end1.Add(curve.Item4);
        }

        public CurveLoop path = new CurveLoop();
        public List<long> hosts = new List<long>();
        public List<XYZ> end0 = new List<XYZ>();
        public List<XYZ> end1 = new List<XYZ>();

        /// <summary>
        /// Tests only the last entries, so earlier curves in the chain are ignored. It needs at
        /// least one entry, because Last() throws on an empty list.
        /// </summary>
        public bool End(XYZ end)
        {
            double tol_XY = 0.001, tol_Z = ToleranceSettings.AlignmentTolerance;


            bool isEqualEnds(XYZ a, XYZ b)
            {
                return Math.Abs(a.X - b.X) < tol_XY &&
                        Math.Abs(a.Y - b.Y) < tol_XY &&
                        Math.Abs(a.Z - b.Z) < tol_Z;
            }

            return isEqualEnds(end0.Last(), end) ||
                   isEqualEnds(end1.Last(), end);
        }
    }
}
