using System.Collections.Generic;
using Autodesk.Revit.DB;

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
