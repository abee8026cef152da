/*
 * Bundles one element with the solids and meshes taken from it and a mesh kind; both lists start
 * empty for callers to fill.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

internal sealed class ElementGeometry
{
    public Element Source = null;
    /// <summary>
    /// geometry
    /// </summary>
    public List<Solid> Solids = new List<Solid>();
    /// <summary>
    /// geometry
    /// </summary>
    public List<Mesh> Meshes = new List<Mesh>();
    public MeshKind Kind = default(MeshKind);
}
