/*
 * Resolves picked floor faces to face geometry built by the injected geometry builder, caching
 * results per ElementReference together with the document they came from.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

internal sealed class FloorFaceResolver : IFloorFaceResolver
{
    private readonly IGeometryBuilder _geometryBuilder;
    private Dictionary<ElementReference, FaceGeometry> _geometries;
    private Document _document;

    public FloorFaceResolver(IGeometryBuilder geometryBuilder)
    {
        _geometryBuilder = geometryBuilder;
    }
}
