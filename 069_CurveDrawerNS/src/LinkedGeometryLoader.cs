/*
 * Geometry index keeping a document, curve indexes keyed by element id and a cancellation token
 * source.
 */
using System.Collections.Generic;
using System.Threading;

using DB = Autodesk.Revit.DB;

internal sealed class LinkedGeometryLoader : IGeometryIndex
{
    private DB.Document document;
    private Dictionary<DB.ElementId, CurveIndex> indexesByElementId;
    private CancellationTokenSource cancellationTokenSource;

    public LinkedGeometryLoader()
    {
    }
}
