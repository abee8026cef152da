/*
 * Shows one preview point in the Revit document as a DirectShape in the Points category, reusing
 * that element across calls. Screen positions are converted to model coordinates and projected
 * onto the active view's sketch plane along the view direction before drawing; a failed projection
 * clears the preview instead. Init must run first, since it binds the document and resets the
 * stored element id and last position.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointIdsStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TopoPointsStorageNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsMoverNS.PointMovePlaneManagerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.CoordinateTransformerNS;

namespace UltimateTopographyEditTool.Entities.PointsAdderNS.AddPointsPreviewManagerNS;

internal class AddPointsPreviewManager : IAddPointsPreviewManager
{
	private readonly ICoordinateTransformer _coordinateTransformer;
	private readonly IPointMovePlaneManager _pointMovePlaneManager;
	private readonly ITemporaryPointsStorage _temporaryPointsStorage;
	private readonly ITopoPointsStorage _topoPointsStorage;

	private Autodesk.Revit.UI.UIDocument _uiDoc;
	private Document _doc;
	private ElementId _dirShapeId;
	private XYZ _lastPosition;

	public AddPointsPreviewManager(
		ICoordinateTransformer coordinateTransformer,
		IPointMovePlaneManager pointMovePlaneManager,
		ITemporaryPointsStorage temporaryPointsStorage)
	{
		_coordinateTransformer = coordinateTransformer;
		_temporaryPointsStorage = temporaryPointsStorage;
		_pointMovePlaneManager = pointMovePlaneManager;
	}

	/// <summary>
	/// Resets the element id to InvalidElementId, so the first preview always creates a new
	/// DirectShape.
	/// </summary>
	public void Init(Autodesk.Revit.UI.UIDocument uiDoc)
	{
		_uiDoc = uiDoc;
		_dirShapeId = ElementId.InvalidElementId;
		_doc = uiDoc.Document;
		_lastPosition = null;
	}

	/// <summary>
	/// Creating and reshaping the DirectShape modifies the document, so the caller must already
	/// have a transaction open; this method does not start one.
	/// </summary>
	public void CreatePreview(XYZ position)
	{
		_lastPosition = position;
		var point = Autodesk.Revit.DB.Point.Create(position);
		var directShape = GetDirectShape();
		directShape.SetShape(new List<GeometryObject> { point });
		_doc.Regenerate();
		_uiDoc.RefreshActiveView();
	}

	/// <summary>
	/// A null projection, meaning no hit on the plane, removes any existing preview instead of
	/// keeping a stale one.
	/// </summary>
	public void CreatePreview(System.Drawing.Point position)
	{
		var mousePoint = _coordinateTransformer.FromScreenToRevit(_uiDoc, position);
		var projected = ProjectPointOnPlane(mousePoint);
		if (projected is null)
		{
			Clear();
			return;
		}

		CreatePreview(projected);
	}

	/// <summary>
	/// Opens its own transaction, so it must not be called inside another open transaction. The
	/// temporary points storage is refreshed whether or not an element was deleted.
	/// </summary>
	public void Clear()
	{
		if (!IsValid())
		{
			_temporaryPointsStorage.UpdateAll();
			return;
		}

		using var t = new Transaction(_doc, "Clear");
		t.Start();
		_doc.Delete(_dirShapeId);
		t.Commit();
		_temporaryPointsStorage.UpdateAll();
	}

	public ElementId GetCurrentId()
	{
		return _dirShapeId;
	}

	public XYZ GetLastPoint()
	{
		return _lastPosition;
	}

	/// <summary>
	/// Sets the plane on every call, so a change of active view or sketch plane is picked up before
	/// projecting.
	/// </summary>
	private XYZ ProjectPointOnPlane(XYZ revitPoint)
	{
		var updatedView = _uiDoc.ActiveGraphicalView;
		_pointMovePlaneManager.SetPlane(updatedView.SketchPlane.GetPlane());
		return _pointMovePlaneManager.ProjectOnPlane(revitPoint, updatedView.ViewDirection);
	}

	/// <summary>
	/// Reuses the tracked element while it still exists; otherwise creates one and records its id.
	/// </summary>
	private DirectShape GetDirectShape()
	{
		return GetCurrent() ?? CreateNew();
	}

	private DirectShape CreateNew()
	{
		var dirShape = DirectShape.CreateElement(_doc, new ElementId(BuiltInCategory.OST_Points));
		_dirShapeId = dirShape.Id;
		return dirShape;
	}

	private DirectShape GetCurrent()
	{
		if (!IsValid())
		{
			return null;
		}

		return _doc.GetElement(_dirShapeId) as DirectShape;
	}

	/// <summary>
	/// With InvalidElementId, GetElement returns null, so this returns false until a shape has been
	/// created.
	/// </summary>
	private bool IsValid()
	{
		return _dirShapeId != null &&
		       _doc.GetElement(_dirShapeId) != null &&
		       _doc.GetElement(_dirShapeId).IsValidObject;
	}
}
