/*
 * Builds one Revit Mesh from a list of tessellated faces by passing them as a single connected
 * face set to a TessellatedShapeBuilder that targets mesh output.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.MeshCreationUtilsNS;

internal class MeshCreationUtils : IMeshCreationUtils
{
	public Mesh Create(IList<TessellatedFace> tessFaces)
	{
		try
		{
			TessellatedShapeBuilder tessellatedShapeBuilder = new TessellatedShapeBuilder();
			tessellatedShapeBuilder.OpenConnectedFaceSet(true);
			foreach (TessellatedFace tessFace in tessFaces)
			{
				tessellatedShapeBuilder.AddFace(tessFace);
			}
			tessellatedShapeBuilder.CloseConnectedFaceSet();
			tessellatedShapeBuilder.Target = TessellatedShapeBuilderTarget.Mesh;
			tessellatedShapeBuilder.Fallback = TessellatedShapeBuilderFallback.Salvage;
			tessellatedShapeBuilder.Build();
			// Returns the first Mesh among the build results, or null if there is none; an
			// exception during building also yields null.
			return tessellatedShapeBuilder.GetBuildResult().GetGeometricalObjects().FirstOrDefault((GeometryObject x) => x is Mesh) as Mesh;
		}
		catch
		{
			return null;
		}
	}
}
