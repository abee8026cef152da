/*
 * Builds a Revit Solid from a Mesh by turning every triangle into a face, passing them all as one
 * connected face set to a TessellatedShapeBuilder and cloning the first built object, with null
 * signalling failure.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GeometryConverter.MeshFunctions
{
	internal static class MeshFunctions
	{
		public static Solid CreateSolid(this Mesh mesh, out bool isSheetSolid)
		{
			isSheetSolid = false;
			Solid result;
			try
			{
				List<TessellatedFace> list = new List<TessellatedFace>();
				int num = 0;
				while (num < mesh.NumTriangles)
				{
					// Each triangle gives one three-vertex face with no material assigned.
					MeshTriangle meshTriangle = mesh.get_Triangle(num);
					List<XYZ> list2 = (from x in Enumerable.Range(0, 3)
					select meshTriangle.get_Vertex(x)).ToList<XYZ>();
					TessellatedFace item = new TessellatedFace(list2, ElementId.InvalidElementId);
					list.Add(item);
					num++;
				}
				TessellatedShapeBuilder tessellatedShapeBuilder = new TessellatedShapeBuilder
				{
					Fallback = TessellatedShapeBuilderFallback.Salvage,
					Target = TessellatedShapeBuilderTarget.Solid
				};
				// true asks for a closed solid, while the Salvage fallback keeps partial output.
				tessellatedShapeBuilder.OpenConnectedFaceSet(true);
				foreach (TessellatedFace face in list)
				{
					tessellatedShapeBuilder.AddFace(face);
				}
				tessellatedShapeBuilder.CloseConnectedFaceSet();
				tessellatedShapeBuilder.Build();
				TessellatedShapeBuilderResult buildResult = tessellatedShapeBuilder.GetBuildResult();
				TessellatedShapeBuilderOutcome outcome = buildResult.Outcome;
				// Nothing means no geometry was built, so there is nothing to clone.
				if (outcome.Equals(TessellatedShapeBuilderOutcome.Nothing))
				{
					result = null;
				}
				else
				{
					Solid result2 = SolidUtils.Clone(buildResult.GetGeometricalObjects().First<GeometryObject>() as Solid);
					outcome = buildResult.Outcome;
					// A Sheet outcome means an open shell rather than a closed volume.
					isSheetSolid = outcome.Equals(TessellatedShapeBuilderOutcome.Sheet);
					result = result2;
				}
			}
			catch
			{
				result = null;
			}
			return result;
		}
	}
}
