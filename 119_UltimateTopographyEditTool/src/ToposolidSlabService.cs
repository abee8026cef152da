/*
 * Decides whether a contour may be applied to its host toposolid. Validate stores the document,
 * resolves the contour's host as a Toposolid and reads that slab's shape vertices. It then asks
 * the path builder to combine them with the contour's trimmed points. A short result passes at
 * once; otherwise the ready check decides, and its answer also switches the tool context between
 * open and close contour modes.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ToposolidSlabService : IValidator
{
	private readonly IPointPathBuilder pathBuilder;

	private readonly PointFilter pointFilter;

	private readonly IReadyCheck readyCheck;

	private readonly IToolContext toolContext;

	/// <summary>
	/// Set at the start of each Validate and read by both helpers, so they only work after
	/// SetDocument has run.
	/// </summary>
	private Document document;

	public ToposolidSlabService(IPointPathBuilder pathBuilder, PointFilter pointFilter, IReadyCheck readyCheck, IToolContext toolContext)
	{
		this.pathBuilder = pathBuilder;
		this.pointFilter = pointFilter;
		this.readyCheck = readyCheck;
		this.toolContext = toolContext;
	}

	public bool Validate(Document d, TopographyBuilder contour)
	{
		SetDocument(d);
		Toposolid toposolid = GetToposolid(contour);
		if (toposolid == null)
		{
			return false;
		}

		IList<XYZ> toposolidVertices = GetSlabVertices(toposolid);
		IList<XYZ> vertices = contour.GetTrimmedPoints();
		// Example: a path of 120 points returns true here; 500 or more falls through to the ready
		// check.
		if (pathBuilder.BuildPath(toposolidVertices, vertices, true, 1e-05).Count < 500)
		{
			return true;
		}

		bool flag = readyCheck.IsReady();
		BoolFlag state = flag ? BoolFlag.OpenContourMode : BoolFlag.CloseContourMode;
		toolContext.ApplyState(state);
		return flag;
	}

	private IList<XYZ> GetSlabVertices(Toposolid ts)
	{
		using (SlabShapeEditor slabShapeEditor = ts.GetSlabShapeEditor())
		{
			if (!slabShapeEditor.IsEnabled)
			{
				// Shape editing is switched on and the document regenerated before the vertex
				// positions are read.
				slabShapeEditor.Enable();
				document.Regenerate();
			}

			return slabShapeEditor.SlabShapeVertices.Cast<SlabShapeVertex>().Select(v => v.Position)
				.ToList();
		}
	}

	private Toposolid GetToposolid(TopographyBuilder contour)
	{
		if (contour.GetHostId().Equals(ElementId.InvalidElementId))
		{
			return null;
		}

		Element element = document.GetElement(contour.GetHostId());
		// A host id that resolves to nothing or to an invalid object yields null, and the as cast
		// also yields null for any other element type.
		if (!(element?.IsValidObject == true))
		{
			return null;
		}

		return element as Toposolid;
	}

	private void SetDocument(Document d)
	{
		document = d;
	}
}
