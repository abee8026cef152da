/*
 * Declares a contract that returns the borders of a topography surface as a list of line lists.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB;

namespace NordeZa.TopographyTools.TopoAnalyseToolsNS.TopoBordersDefinerNS;

public interface ITopoBordersAnalyser {
    IList<List<Line>> GetBorders(TopographySurface topo);
}
