/*
 * Surface source for one Toposolid. The constructor records its UniqueId, label and transform,
 * sums its face areas, builds meshes from those faces and then collects points.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

internal sealed partial class ToposolidGeometry : SurfaceSource
{
    private readonly Toposolid _toposolid;
    private readonly IList<Mesh> _meshes;
    private readonly IList<XYZ> _points;
    private readonly double _area;
    private readonly Transform _transform;
    private readonly string _uniqueId;
    private readonly string _label;

    public ToposolidGeometry(Toposolid toposolid, Transform transform, string label)
    {
        _uniqueId = toposolid.UniqueId;
        _label = label;
        _toposolid = toposolid;
        _transform = transform;
        IList<Face> faces = GetFaces(toposolid);
        // The sum of face areas in Revit internal units, which is zero when there are no faces.
        _area = faces.Sum(face => face.Area);
        _meshes = GetMeshes(faces);
        _points = GetPoints();
    }
}
