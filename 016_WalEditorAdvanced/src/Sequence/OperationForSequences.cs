/*
 * Helpers for putting selected walls in order. ConnectedMain compares the location curves of the
 * first and last of walls with those of the first and last walls in data, and takes the nearest
 * end of a data wall as the joint. It returns false only when that joint is the end of the last
 * data wall and the data entries together hold an even number of third-item solids.
 * FindNearestToPoint picks the entry whose solids have an edge closest to a point.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Autodesk.Revit.DB;

namespace WalEditorAdvanced.Sequence
{
    /// <summary>
    /// Востановление порядка выделения  с помощью поиска нахождения стен или  балок на одном уровне
    /// </summary>
    internal static class OperationForSequences
    {

        /// <summary>
        /// Соеденяет сегментированные стены в полную 
        ///вход: стены, группированные блоками, стартовая стена, возвращает полную стену , и точку стыковки
        /// </summary>
        internal static bool ConnectedMain(this List<Wall> walls, List<(Wall, List<Solid>, List<Solid>)> data, ref Wall wFullest, ref XYZ xYZ)
        {

            #region Ищем ближайший к началу общий массив координат 

            // Expects walls and data to be non-empty and all four walls to have curve locations;
            // otherwise the as casts give null and the Curve reads fail.
            var loc0 = walls[0].Location;
            var locE = walls[walls.Count - 1].Location;
            var lc0 = loc0 as LocationCurve;
            var locE1 = locE as LocationCurve;

            var locB0 = data[0].Item1.Location as LocationCurve;
            var locBE = data[data.Count - 1].Item1.Location as LocationCurve;

            var pnts0 = new List<Curve>();
            pnts0.Add(lc0.Curve);
            pnts0.Add(locE1.Curve);

            var pntsE = new List<Curve>();
            pntsE.Add(locB0.Curve);
            pntsE.Add(locBE.Curve);



            var ins = FindNextLocalStuff(pnts0, pntsE);
            xYZ = ins.Item3;

            #endregion

            var result = true;
            if (Fn.XYCompare(xYZ, pntsE[pntsE.Count - 1].GetEndPoint(1), 10)) // начнем с  последнего
            {
                // Only the parity of the total count across all entries matters, so for example 3
                // + 1 gives false.
                var cntInterBL = data.Select(i => i.Item3.Count).Sum();
                if (cntInterBL % 2 == 0)
                {
                    result = false;
                }
            }
            wFullest = walls[0];
            // wFullest stays the first wall unless its curve equals the last wall's curve. With a
            // single wall both are the same wall.
            if (((walls[0].Location as LocationCurve).Curve).Equals(locE1.Curve))
            {
                wFullest = walls[walls.Count - 1];
            }



            return result;
        }
        /// <summary>
        /// Over every pair, measures how far each end of the elementsE curve lies from the
        /// elements0 curve. The pair with the smallest distance wins, and its nearer end becomes
        /// the point. Ties keep the earlier pair, and the start end wins when both ends are equally
        /// close. The result is null if either list is empty.
        /// </summary>
        static Tuple<Curve, Curve, XYZ> FindNextLocalStuff(List<Curve> elements0, List<Curve> elementsE)
        { 
            Tuple<Curve, Curve, XYZ> result = null;
            double mind = double.MaxValue;
            foreach (var i in elements0)
            {
                foreach (var j in elementsE)
                {
                    var d = Math.Min(i.Distance(j.GetEndPoint(0)), i.Distance(j.GetEndPoint(1)));
                    if (d < mind)
                    {
                        mind = d;

                        if (i.Distance(j.GetEndPoint(0)) > i.Distance(j.GetEndPoint(1)))
                        {
                            result = new Tuple<Curve, Curve, XYZ>(i, j, j.GetEndPoint(1));
                        }
                        else
                        {
                            result = new Tuple<Curve, Curve, XYZ>(i, j, j.GetEndPoint(0));
                        }
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// находит солид с ближайшей к заданной координатае кромкой
        /// </summary>
        public static Tuple<List<Solid>, Element, bool> FindNearestToPoint(this List<Tuple<List<Solid>, Element, bool>> dt, XYZ point)
        {
            int i;
            int j;
            var result = dt[0];
            // D starts from all edges of the first solid. Inside the loop only line edges are
            // measured, and Min() throws for a solid that has no line edges.
            var D = dt[0].Item1[0].Edges.ToiCurves().Select(i => i.Distance(point)).Min();
            for (i = 0; i < dt.Count; i++)
            {
                for (j = 0; j < dt[i].Item1.Count; j++)
                {
                    var curr_d = dt[i].Item1[j].Edges.ToiCurves().Where(i=>i.isLine()).Select(i => i.Distance(point)).Min();
                    // The comparison is strict, so on a tie the earlier entry stays. The whole
                    // entry is returned, not the single solid.
                    if (curr_d < D)
                    {
                        D = curr_d;
                        result = dt[i];
                    }
                }
            }
            return result;
        }

    }
}
