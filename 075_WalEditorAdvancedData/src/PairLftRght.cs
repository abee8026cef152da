/*
 * Holds four parallel point lists for an outline, left and right at top and bottom, and applies
 * each edit to all four lists so they stay aligned. InsertRange, AddRange, Revers and the Clear
 * methods change every list in step. SwapLeftRightIfNeed compares this pair's top lists with
 * another pair's left-top list and exchanges the left and right contents when only the left side
 * touches it start to end.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace WalEditorAdvancedData
{
    internal class PairLftRght
    {
        /// <summary>
        /// The constructor stores the lists it is given as they are, so edits made here also show
        /// in any caller that holds the same lists.
        /// </summary>
        public List<XYZ> lftTop, rghtTop, lftBot, rghtBot;

        public PairLftRght(List<XYZ> lstLftTop, List<XYZ> lstRghtTop, List<XYZ> lstLftBot, List<XYZ> lstRghtBot)
        {
            lftTop = lstLftTop; rghtTop = lstRghtTop; lftBot = lstLftBot; rghtBot = lstRghtBot;
        }
        public void InsertRange(int index, PairLftRght pair)
        {
            lftTop.InsertRange(index, pair.lftTop);
            lftBot.InsertRange(index, pair.lftBot);
            rghtTop.InsertRange(index, pair.rghtTop);
            rghtBot.InsertRange(index, pair.rghtBot);
        }

        internal void AddRange(PairLftRght pair)
        {
            lftTop.AddRange(pair.lftTop);
            lftBot.AddRange(pair.lftBot);
            rghtTop.AddRange(pair.rghtTop);
            rghtBot.AddRange(pair.rghtBot);
        }

        internal void Revers()
        {
            lftTop.Reverse();
            rghtTop.Reverse();
            lftBot.Reverse();
            rghtBot.Reverse();
        }

        internal void ClearBothPoints()
        {
            lftTop.Clear();
            rghtTop.Clear();
            lftBot.Clear();
            rghtBot.Clear();
        }

        internal void ClearTopPoints()
        {
            lftTop.Clear();
            rghtTop.Clear();
        }

        internal void ClearBottomPoints()
        {
            lftBot.Clear();
            rghtBot.Clear();
        }

        internal void SwapLeftRightIfNeed(PairLftRght pairTop)
        {
            if (!Change(pairTop)) { return; }
            Swap(lftTop, rghtTop);
            Swap(lftBot, rghtBot);
        }
        /// <summary>
        /// Copies the contents rather than swapping the references, so anyone holding list1 or
        /// list2 sees the exchanged points.
        /// </summary>
        private static void Swap(List<XYZ> list1, List<XYZ> list2)
        {
            List<XYZ> temp = new List<XYZ>();
            temp.AddRange(list1);
            list1.Clear();
            list1.AddRange(list2);
            list2.Clear();
            list2.AddRange(temp);
        }
        private bool Change(PairLftRght pairTop)
        {
            // Each iCurve is built from a list's first and last point, so the comparison uses only
            // the ends of each top list.
            iCurve ic1 = new iCurve(GeometryHelpers.ZeroElem(lftTop), GeometryHelpers.LastElem(lftTop));
            iCurve ic2 = new iCurve(GeometryHelpers.ZeroElem(rghtTop), GeometryHelpers.LastElem(rghtTop));
            iCurve ic3 = new iCurve(pairTop.lftTop.ZeroElem(), pairTop.lftTop.LastElem());
            // Returns true only when the left-top span touches the other pair's left-top with
            // TouchPlaceValue.StartEnd and the right-top span does not; any other combination
            // leaves the sides as they are.
            var place1 = GeometryHelpers.TouchPlace(ic1, ic3);
            var place2 = GeometryHelpers.TouchPlace(ic2, ic3);
            //Если начало одного и конец другого то группу перед ней
            if (place1 == GeometryHelpers.TouchPlaceValue.StartEnd && place2 != GeometryHelpers.TouchPlaceValue.StartEnd)
            { return true; }
            else return false;
        }


    }
}
