/*
 * Keeps a mesh together with sets of selected vertex and triangle ids and a RegionOperator; by
 * default it works on a new DMesh3 built from the given mesh.
 */
using System.Collections.Generic;
using g3;

internal sealed class MeshRegionBuilder
{
    private DMesh3 _mesh;
    public RegionOperator Operator;
    public HashSet<int> SelectedVertices = new();
    public HashSet<int> SelectedTriangles = new();

    public MeshRegionBuilder(DMesh3 mesh, bool useSourceMesh = false)
    {
        if (useSourceMesh)
        {
            _mesh = mesh;
        }
        else
        {
            _mesh = new DMesh3(mesh, false, true, true, true);
        }
    }
}
