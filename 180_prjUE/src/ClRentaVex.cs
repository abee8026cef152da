/*
 * Rebuilds each profile curve loop by tessellating its curves into one closed point polygon,
 * swapping coordinates, turning the points into a new CurveLoop with RentaVex, and rotating that
 * loop a quarter turn back. The caller's list is changed in place and also returned. The
 * isXYChange flag picks one of two ILoopChanger classes; within each class, the rotation undoes
 * its own coordinate swap.
 */
using System.Collections.Generic;
using prjUE;
using Autodesk.Revit.DB;
using System.Linq;
using RentaVex;
using Microsoft.VisualBasic;

namespace prjUE
{
    public class ClRentaVex
    {

        #region Methods

        /// <summary>
        /// Функция дуги
        /// </summary>
        internal static object GetCurveLoopsAfterRentaVex(List<CurveLoop> profileloops, bool isXYChange)

        {
            ILoopChanger changer;
            if (isXYChange)
                changer = new ClLoopChangerXZ();
            else
            {
                changer = new ClLoopChangerDefault();
            }

            int lastIndex = profileloops.ToList().Count - 1;
            for (int index = 0; index <= lastIndex; index++)
            {
                var currentLoop = profileloops.ToList()[index];
                List<Curve> CurrentList = currentLoop.ToList();
                // The last tessellated point of each curve is dropped because it repeats the next
                // curve's start; appending the first point below closes the polygon again.
                List<XYZ> flatPoints = CurrentList.SelectMany(c => c.Tessellate().ToList().Take(c.Tessellate().Count - 1)).ToList();
                changer.changeCoord(ref flatPoints);
                flatPoints.Add(flatPoints[0]);
                RentaVex.RentaVex rentaVex = new RentaVex.RentaVex(0.0032808398950131233d, 12);
                CurveLoop curveLoop = rentaVex.ToCurveLoop(flatPoints, false);

                currentLoop = curveLoop;
                changer.ChangeCurvesBack(ref currentLoop);

                // Replacing at the same index keeps the count unchanged, so the bound computed
                // before the loop stays valid.
                profileloops.RemoveAt(index);
                profileloops.Insert(index, currentLoop);

            }

            return profileloops;
        }

        #endregion

    }

    public class ClLoopChangerDefault : ILoopChanger
    {
        public ClLoopChangerDefault()
        {
        }
        public void changeCoord(ref List<XYZ> flatPoints)
        {
            if (!Information.IsNothing(flatPoints) && flatPoints.Count > 0)
            {
                // For example, (2, 0, 5) becomes (2, 5, 0), and the rotation in ChangeCurvesBack
                // turns it back into (2, 0, 5), so the round trip restores points whose Y is 0.
                flatPoints = flatPoints.Select(p => new XYZ(p.X, p.Z, p.Y)).ToList();
            }
        }

        public void ChangeCurvesBack(ref CurveLoop curves)
        {
            XYZ axis = new XYZ(1d, 0d, 0d);
            double angle = 1.5707963267948966d;
            curves.Transform(Transform.CreateRotationAtPoint(axis, angle, XYZ.Zero));
        }
    }

    public class ClLoopChangerXZ : ILoopChanger
    {
        public ClLoopChangerXZ()
        {
        }
        public void changeCoord(ref List<XYZ> flatPoints)
        {
            if (!Information.IsNothing(flatPoints) && flatPoints.Count > 0)
            {
                // For example, (0, 3, 5) becomes (5, 3, 0), and the quarter turn about -Y turns it
                // back into (0, 3, 5), so the round trip restores points whose X is 0.
                flatPoints = flatPoints.Select(p => new XYZ(p.Z, p.Y, p.X)).ToList();
            }
        }

        public void ChangeCurvesBack(ref CurveLoop curves)
        {
            XYZ axis = new XYZ(0d, -1d, 0d);
            double angle = 1.5707963267948966d;
            curves.Transform(Transform.CreateRotationAtPoint(axis, angle, XYZ.Zero));
        }
    }
}
