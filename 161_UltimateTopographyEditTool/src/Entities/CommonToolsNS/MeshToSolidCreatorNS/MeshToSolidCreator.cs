/*
 * Converts a Mesh into Revit solids, either one solid per triangle or solids built from chunks of
 * triangles. Each triangle first becomes a tessellated face. Faces whose corners coincide within
 * 1E-06 are dropped, as are faces that cannot form a solid on their own. The remaining faces go to
 * GeometryObjectFromFaces, and only the Solid results are kept.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common.Compareres;
using static UltimateTopographyEditTool.Common.GeometryCreationToolsNS.GeometryCreationTools;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.MeshToSolidCreatorNS;

internal class MeshToSolidCreator : IMeshToSolidCreator
{
	/// <summary>
	/// Upper limit on the number of faces passed to one build call in single mode.
	/// </summary>
	private const int MaxFacesCount = 44000;

	public IList<Solid> Create(Mesh mesh, bool isSingle)
	{
		if (!isSingle)
		{
			return CreateList(mesh);
		}
		return CreateSingle(mesh);
	}

	private IList<Solid> CreateList(Mesh mesh)
	{
		return (from s in GetFaces(mesh)
			select GeometryObjectFromFaces(new List<TessellatedFace> { s })).Where((GeometryObject x) => x is Solid)
			.Cast<Solid>().ToList();
	}

	private IList<Solid> CreateSingle(Mesh mesh)
	{
		List<TessellatedFace> facesList = GetFaces(mesh);
		IList<GeometryObject> source = SortFacesByMaxCount(facesList);
		return source.Where((GeometryObject x) => x is Solid).Cast<Solid>().ToList();
	}

	private List<TessellatedFace> GetFaces(Mesh mesh)
	{
		return (from x in (from x in Enumerable.Range(0, mesh.NumTriangles).Select(mesh.get_Triangle).Select(GetTessellatedFaceFromTriangle)
				where x != null
				select x).Where(FaceIsValid)
			select x).ToList();
	}

	private TessellatedFace GetTessellatedFaceFromTriangle(MeshTriangle meshTriangle)
	{
		List<XYZ> list = Enumerable.Range(0, 3).Select(meshTriangle.get_Vertex).Distinct(new XYZComparer(1E-06))
			.ToList();
		if (list.Count != 3)
		{
			return null;
		}
		return new TessellatedFace(list, ElementId.InvalidElementId);
	}

	private IList<GeometryObject> SortFacesByMaxCount(List<TessellatedFace> facesList)
	{
		List<List<TessellatedFace>> list = new List<List<TessellatedFace>>();
		int num = 0;
		int count = facesList.Count;
		// With no faces the loop still runs once and adds one empty chunk.
		do
		{
			// The chunk size is the smaller of the remaining faces and the cap; for example,
			// 100000 faces give chunks of 44000, 44000 and 12000.
			int count2 = Math.Min(count - num, MaxFacesCount);
			list.Add(facesList.GetRange(num, count2));
			num += count2;
		}
		while (num != count);
		return list.Select(GeometryObjectFromFaces).ToList();
	}

	private bool FaceIsValid(TessellatedFace face)
	{
		TessellatedFace tessellatedFace = new TessellatedFace(face.GetBoundaryLoops(), ElementId.InvalidElementId);
		if (!tessellatedFace.IsValidObject)
		{
			return false;
		}
		return IsValidGeometry(tessellatedFace);
	}

	private bool IsValidGeometry(TessellatedFace face)
	{
		return GeometryObjectFromFaces(new List<TessellatedFace> { face }) is Solid;
	}
}
