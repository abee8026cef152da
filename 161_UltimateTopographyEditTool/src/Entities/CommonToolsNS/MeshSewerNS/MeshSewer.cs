/*
 * Merges several meshes into one by snapping every vertex to a shared set of de-duplicated points,
 * rebuilding each triangle from the snapped points, and handing all faces to the mesh creation
 * utility. The comparer must be initialised with every vertex before faces are collected, because
 * each triangle corner is looked up through its Nearest method.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MeshCreationUtilsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.MeshSewerNS;

internal class MeshSewer : IMeshSewer
{
	private readonly IRTreeXYZComparer _rTreeXyzComparer;

	private readonly IMeshCreationUtils _meshCreationUtils;

	public MeshSewer(IRTreeXYZComparer rTreeXyzComparer, IMeshCreationUtils meshCreationUtils)
	{
		_rTreeXyzComparer = rTreeXyzComparer;
		_meshCreationUtils = meshCreationUtils;
	}

	public Mesh Sew(IList<Mesh> meshes)
	{
		// A single mesh is returned as it is, with no snapping or rebuilding.
		if (meshes.Count == 1)
		{
			return meshes.FirstOrDefault();
		}
		IList<XYZ> list = CollectPoints(meshes);
		DistinctPoints(list);
		IList<TessellatedFace> tessellatedFaces = CollectTessellatedFaces(meshes);
		return CreateMesh(tessellatedFaces);
	}

	private Mesh CreateMesh(IList<TessellatedFace> tessellatedFaces)
	{
		return _meshCreationUtils.Create(tessellatedFaces);
	}

	private IList<TessellatedFace> CollectTessellatedFaces(IList<Mesh> meshes)
	{
		return meshes.SelectMany(CollectFacesFromMesh).ToList();
	}

	private IEnumerable<TessellatedFace> CollectFacesFromMesh(Mesh mesh)
	{
		return (from x in (from x in Enumerable.Range(0, mesh.NumTriangles).Select(mesh.get_Triangle).Select(GetFaceFromTriangle)
				where x != null
				select x).ToList()
			select x).ToList();
	}

	private TessellatedFace GetFaceFromTriangle(MeshTriangle meshTriangle)
	{
		List<XYZ> list = (from s in Enumerable.Range(0, 3).Select(meshTriangle.get_Vertex)
				select _rTreeXyzComparer.Nearest(s)).Distinct()
			.ToList();
		// Triangles whose corners snap to fewer than three distinct points are dropped; for
		// example, if two corners snap to the same point, only two remain.
		if (list.Count != 3)
		{
			return null;
		}
		return new TessellatedFace(list, ElementId.InvalidElementId);
	}

	private void DistinctPoints(IList<XYZ> points)
	{
		_rTreeXyzComparer.InitialiseAndDistinct(points);
	}

	private IList<XYZ> CollectPoints(IList<Mesh> meshes)
	{
		return meshes.SelectMany((Mesh s) => s.Vertices).ToList();
	}
}
