/*
 * Contract that turns grouped border Lines into a list of TopoBorder.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace InsertCivilData.Entities.TopoBordersSorterNS
{
    internal interface ITopoBordersSorter
    {
        IList<TopoBorder> Sort(IList<List<Line>> setOfBorders);
    }
}
