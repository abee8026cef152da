using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Two-dimensional export context whose element decision comes from the base class; edges and
/// silhouettes always proceed, so only whole elements can be skipped.
/// </summary>
internal sealed class FilteredExportContext2D : ReferenceExportContext, IExportContext2D
{
	public FilteredExportContext2D(Document document, ElementFilter elementFilter)
		: base(document, elementFilter)
	{
	}

	public RenderNodeAction OnElementBegin2D(ElementNode eeeNode)
	{
		// The element id alone decides whether this element's nodes are visited.
		return ProcessElement(eeeNode.ElementId);
	}

	public void OnElementEnd2D(ElementNode eeeNode)
	{
	}

	public RenderNodeAction OnFaceEdge2D(FaceEdgeNode faceEdgeNode)
	{
		return RenderNodeAction.Proceed;
	}

	public RenderNodeAction OnFaceSilhouette2D(FaceSilhouetteNode faceSilhouetteNode)
	{
		return RenderNodeAction.Proceed;
	}
}
