using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Caches a document and its reference-to-geometry maps between calls.
/// </summary>
internal sealed class GeometryGrouper : IGeometryFetcher
{
    private Document _doc;
    private IList<ReferenceGeometryMap> _maps;
    public GeometryGrouper() {

    }


}
