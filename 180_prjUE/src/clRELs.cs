/*
 * Splits an ordered list of curves into consecutive groups as soon as the object is built: the
 * constructor stores the curves and calls getListOfList, which walks them once and fills lRel. At
 * each position it first tries a four-curve group tagged "HC", then one tagged "VC", and otherwise
 * wraps the single curve in an untagged entry. Every input curve therefore lands in exactly one
 * entry, in input order.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;

namespace prjUE
{
    public class clRELs
    {
        Document doc;
        List<Curve> crvs;
        public List<clREL> lRel;

        public clRELs(Document doc1, List<Curve> crvs1)
        {
            lRel = new List<clREL>();
            doc = doc1;
            crvs = crvs1;
            getListOfList();

        }


        public bool isVC(int i, List<Curve> crvs)  // 240113 i  -  это индекс ТТП
        {
            // Z values are compared after rounding to three decimals. For example, 1.0004 and
            // 0.9996 both become 1.000 and match, while 1.0004 and 1.0006 become 1.000 and 1.001
            // and do not.
            int rnd = 3;
            // проверяется наличие ВС из 4 дуг, неиспользованных в других ВС
            if (crvs.Count - i < 4) return false;
            // согласны ли XY-координаты 1-ой и 3-ей дуг?
            if (mFunction.XYCompare(crvs[i].GetEndPoint(0), crvs[i + 2].GetEndPoint(0), rnd, false, 0.01) == false) return false;
            if (mFunction.XYCompare(crvs[i].GetEndPoint(1), crvs[i + 2].GetEndPoint(1), rnd, false, 0.01) == false) return false;
            // согласны ли XY-координаты 2-ой и 4-ой дуг?
            if (mFunction.XYCompare(crvs[i + 1].GetEndPoint(0), crvs[i + 3].GetEndPoint(0), rnd, false, 0.01) == false) return false;
            if (mFunction.XYCompare(crvs[i + 1].GetEndPoint(1), crvs[i + 3].GetEndPoint(1), rnd, false, 0.01) == false) return false;

            // согласны ли Z-координаты 1-ой и 4-ой дуг?
            if (Math.Round(crvs[i].GetEndPoint(0).Z, rnd) != Math.Round(crvs[i + 3].GetEndPoint(0).Z, rnd)) return false;
            // Only the first and fourth curves must share start and end heights; the second and
            // third may sit at other Z.
            if (Math.Round(crvs[i].GetEndPoint(1).Z, rnd) != Math.Round(crvs[i + 3].GetEndPoint(1).Z, rnd)) return false;

            return true;
        }

        public bool isHC(int i, List<Curve> crvs)
        {
            // Unlike isVC, XY positions are not checked here. Four curves form this group when
            // their start points all round to one Z and their end points all round to one Z.
            int rnd = 3;
            // проверяется наличие ГС из 4 дуг, неиспользованных в других ГС
            if (crvs.Count - i < 4) return false;
            // -------------------------------------------------------------
            // согласны ли Z-координаты 1-ой дуги с Z-координатами 2-ой, 3-ей и 4-ой дуг?
            if (Math.Round(crvs[i].GetEndPoint(0).Z, rnd) != Math.Round(crvs[i + 1].GetEndPoint(0).Z, 3)) return false;
            if (Math.Round(crvs[i].GetEndPoint(0).Z, rnd) != Math.Round(crvs[i + 2].GetEndPoint(0).Z, rnd)) return false;
            if (Math.Round(crvs[i].GetEndPoint(0).Z, rnd) != Math.Round(crvs[i + 3].GetEndPoint(0).Z, rnd)) return false;
            if (Math.Round(crvs[i].GetEndPoint(1).Z, rnd) != Math.Round(crvs[i + 1].GetEndPoint(1).Z, rnd)) return false;
            if (Math.Round(crvs[i].GetEndPoint(1).Z, rnd) != Math.Round(crvs[i + 2].GetEndPoint(1).Z, rnd)) return false;
            if (Math.Round(crvs[i].GetEndPoint(1).Z, rnd) != Math.Round(crvs[i + 3].GetEndPoint(1).Z, rnd)) return false;
            return true;
        }

        public object getListOfList()    // ТТП - тип точки поворота
        {
            var crvss = new List<List<Curve>>();
            // ........................................................... ВК/ГК из дуг массива crvs
            for (int c = 0, loopTo = crvs.Count - 1; c <= loopTo; c += 1)
            {
                // HC is tested before VC, so four curves that pass both checks are tagged HC.
                if (isHC(c, crvs))
                {
                    clREL localclREL = new clREL();
                    localclREL.crvs.Add(crvs[c]);
                    localclREL.crvs.Add(crvs[c + 1]);
                    localclREL.crvs.Add(crvs[c + 2]);
                    localclREL.crvs.Add(crvs[c + 3]);
                    localclREL.RELType = "HC";
                    lRel.Add(localclREL);
                    // Adding 3 here plus the loop's own step moves c past all four grouped curves.
                    // Example with six curves where the first four pass isHC: the group is taken
                    // at c = 0 and c becomes 4. Curves 4 and 5 then fail the length check (6 - 4 <
                    // 4) and become single entries, giving three entries in all.
                    c += 3;
                }
                else if (isVC(c, crvs))
                {
                    clREL localclREL1 = new clREL();
                    localclREL1.crvs.Add(crvs[c]);
                    localclREL1.crvs.Add(crvs[c + 1]);
                    localclREL1.crvs.Add(crvs[c + 2]);
                    localclREL1.crvs.Add(crvs[c + 3]);
                    localclREL1.RELType = "VC";
                    lRel.Add(localclREL1);
                    c += 3;
                }
                else
                {
                    clREL localclREL2 = new clREL();
                    localclREL2.crvs.Add(crvs[c]);
                    localclREL2.RELType = "";
                    lRel.Add(localclREL2);
                }
            }

            return crvss;
        }
    }
}
