/*
 * Public contract that reads Lines from a TopographySurface, either grouped into border lists or
 * as one flat list.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System.Collections.Generic;

namespace InsertCivilData.Entities.TopoBordersDefinerNS
{
    public interface ITopoBordersAnalyser
    {
        IList<List<Line>> GetBorders(TopographySurface topo);
        IList<Line> GetAllLines(TopographySurface topo);
    }
}
