/*
 * Offers each query twice, once for a TopographySurface and once for a Mesh: GetBorders returns
 * lines grouped into lists, and GetAllCurves returns one flat list of lines.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System.Collections.Generic;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoBordersDefinerNS
{
    /// <summary>
    /// Gets all borders of the mesh.
    /// </summary>
    public interface ITopoBordersAnalyser
    {
        IList<List<Line>> GetBorders(TopographySurface topo);

        IList<List<Line>> GetBorders(Mesh mesh);

        IList<Line> GetAllCurves(TopographySurface topo);

        IList<Line> GetAllCurves(Mesh mesh);
    }
}
