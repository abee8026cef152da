/*
 * Acts as a selection filter that also drives a live preview while the user moves the cursor over
 * the model. AllowElement highlights under the cursor and gives the placement tool first refusal.
 * When nothing is placed, it rebuilds a mesh preview on a DirectShape from the cursor's model
 * point along the view direction. AllowReference accepts every reference and moves the placement
 * tool's point. Before moving that point, it skips cursor moves of under 3 pixels on both axes.
 * CreatePreviewShape must run before any element is tested, because AllowElement reads the preview
 * shape's id.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using UltimateTopographyEditTool.Entities.CircleNS;
using UltimateTopographyEditTool.ToolManager;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class MeshPreviewSelectionFilter : ISelectionFilter
{
	private readonly ElementId surfaceId;

	private readonly Document document;

	/// <summary>
	/// Screen position of the last preview move; it starts at (0,0), so the first move is skipped
	/// only when the cursor starts within 3 pixels of the origin.
	/// </summary>
	private System.Drawing.Point lastCursorPosition;

	private readonly IMarkable markable;

	private readonly IPlacementTool placementTool;

	private readonly UIDocument uiDocument;

	/// <summary>
	/// Generic-model DirectShape that holds the preview mesh; it stays null until
	/// CreatePreviewShape runs.
	/// </summary>
	private DirectShape previewShape;

	private readonly ITopographyElement topography;

	private readonly IScreenPointConverter pointConverter;

	private readonly IInitializer2 highlighter;

	/// <summary>
	/// True when the last rebuild produced a mesh; without a mesh, the preview shape is not
	/// selectable.
	/// </summary>
	private bool hasPreviewMesh;

	public MeshPreviewSelectionFilter(Document document, ElementId surfaceId, IMarkable markable, IPlacementTool placementTool, UIDocument uiDocument, ITopographyElement topography, IScreenPointConverter pointConverter, IInitializer2 highlighter)
	{
		this.document = document;
		this.surfaceId = surfaceId;
		this.markable = markable;
		this.placementTool = placementTool;
		this.uiDocument = uiDocument;
		this.topography = topography;
		this.pointConverter = pointConverter;
		this.highlighter = highlighter;
	}

	/// <summary>
	/// Adds a new DirectShape element to the document, so it needs an open transaction. The preview
	/// starts empty.
	/// </summary>
	public void CreatePreviewShape()
	{
		this.previewShape = DirectShape.CreateElement(this.document, new ElementId(BuiltInCategory.OST_GenericModel));
		this.hasPreviewMesh = false;
	}

	public bool AllowElement(Element element)
	{
		// Marked elements are accepted at once, with no highlighting and no preview update.
		if (this.markable.IsMarked(element))
		{
			return true;
		}
		this.highlighter.HighlightAtPoint(System.Windows.Forms.Cursor.Position);
		// When the placement tool places the element, the element is rejected and the preview is
		// left unchanged.
		if (this.placementTool.PlaceElement(element))
		{
			return false;
		}
		// The preview shape can be picked only while it actually shows a mesh.
		if (element.Id.Equals(this.previewShape.Id) && this.hasPreviewMesh)
		{
			return true;
		}
		// Every other element triggers a rebuild and a document regeneration on each call.
		this.UpdatePreviewShape();
		return false;
	}

	private void UpdatePreviewShape()
	{
		Mesh mesh = this.CreatePreviewMesh();
		this.hasPreviewMesh = mesh != null;
		// The mesh is wrapped in a list and filtered, so the shape is still set when
		// CreatePreviewMesh returns null.
		this.previewShape.SetShape(Enumerable.ToList<GeometryObject>(Enumerable.Where<GeometryObject>(new List<GeometryObject>()
		{
			mesh
		}, GeometryFilterCache.filterPredicate ?? (GeometryFilterCache.filterPredicate = new Func<GeometryObject, bool>(GeometryFilterCache.Instance.IsIncluded)))));
		this.document.Regenerate();
	}

	private Mesh CreatePreviewMesh()
	{
		// No model point under the cursor means no mesh, which makes the preview empty and
		// unselectable.
		XYZ item = this.pointConverter.ToModelPoint(this.uiDocument, System.Windows.Forms.Cursor.Position);
		if (item == null)
		{
			return null;
		}
		// The view direction points toward the viewer, so negating it gives a ray into the scene.
		XYZ xYZ = this.uiDocument.ActiveGraphicalView.ViewDirection.Negate().Normalize();
		// The ray origin is moved 1000 units back toward the viewer so that it starts in front of
		// the surface. For example, in a plan view the direction is (0,0,−1), and a cursor point
		// (10,20,0) gives origin (10,20,1000).
		return this.topography.CreateMesh(item - xYZ * 1000, xYZ);
	}

	/// <summary>
	/// Every reference is accepted; the call is used only to move the preview point.
	/// </summary>
	public bool AllowReference(Reference reference, XYZ position)
	{
		this.MovePreviewPoint(position);
		return true;
	}

	private bool IsNearPosition(System.Drawing.Point first, System.Drawing.Point second)
	{
		// Two points are near only when both the X and Y differences are under 3. For example,
		// (100,100) and (102,102) are near, while (100,100) and (103,100) are not.
		return (Math.Abs(first.X - second.X) >= 3 ? false : Math.Abs(first.Y - second.Y) < 3);
	}

	private void MovePreviewPoint(XYZ position)
	{
		// Small cursor moves are ignored, to avoid regenerating and refreshing the view for
		// jitter.
		if (this.IsNearPosition(this.lastCursorPosition, System.Windows.Forms.Cursor.Position))
		{
			return;
		}
		// The position is stored before the move, so the next call compares against this move's
		// position.
		this.lastCursorPosition = System.Windows.Forms.Cursor.Position;
		this.placementTool.MovePoint(position);
		this.document.Regenerate();
		this.uiDocument.RefreshActiveView();
	}

	private sealed partial class GeometryFilterCache
	{
		public static readonly GeometryFilterCache Instance = new GeometryFilterCache();

		public static Func<GeometryObject, bool> filterPredicate;
	}
}
