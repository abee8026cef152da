/*
 * Wraps a topography surface as a SurfaceSource, keeping its unique id, link guid and link
 * transform. Its meshes are built once by GetMeshes in the constructor.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

internal sealed partial class TopographyElementData : SurfaceSource
{
    private readonly TopographySurface _floor;
    private readonly IList<Mesh> _meshes;
    private readonly IList<XYZ> _points;
    private readonly double _floorDepth;
    private readonly Transform _linkTransform;
    private readonly string _uniqueId;
    private readonly string _linkGuid;

    public TopographyElementData(TopographySurface floor, Transform linktransform, string linkGuid)
    {
        _uniqueId = floor.UniqueId;
        _linkGuid = linkGuid;
        _floor = floor;
        _linkTransform = linktransform;
        _meshes = GetMeshes(floor);
        // AsDouble returns the bottom elevation in Revit internal units.
        _floorDepth = floor.get_Parameter(BuiltInParameter.STRUCTURAL_ELEVATION_AT_BOTTOM).AsDouble();
    }
}
