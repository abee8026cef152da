/*
 * Imports a list of points and adds them to the topography. Launch binds the document and runs the
 * import; if it yields no points, it only refreshes the point collector. Otherwise the points are
 * deduplicated, filtered by the collector's CanBeAdded, and turned into topo points. They are then
 * added to the topography, recorded for undo, and preview creases are updated in their own
 * transaction.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using ImportList.Commands;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;

namespace UltimateTopographyEditTool.Entities.PointsAdderNS.ImportListPointsAdderNS;

internal class ImportListPointsAdder : IImportListPointsAdder
{
	private readonly ITopoManager _topoManager;
	private readonly ITopoPointsCollector _topoPointsCollector;
	private readonly IRTreeXYZComparer _rTreeXyzComparer;
	private readonly ITopoPointsFactory _topoPointsFactory;
	private readonly IUndoRedoManager _undoRedoManager;
	private readonly ICreaseManager _creaseManager;
	private Document _doc;

	public ImportListPointsAdder(
		ITopoManager topoManager,
		ITopoPointsCollector topoPointsCollector,
		IRTreeXYZComparer rTreeXyzComparer,
		ITopoPointsFactory topoPointsFactory,
		IUndoRedoManager undoRedoManager,
		ICreaseManager creaseManager)
	{
		_topoManager = topoManager;
		_topoPointsCollector = topoPointsCollector;
		_rTreeXyzComparer = rTreeXyzComparer;
		_topoPointsFactory = topoPointsFactory;
		_undoRedoManager = undoRedoManager;
		_creaseManager = creaseManager;
	}

	public void Launch(Autodesk.Revit.UI.UIDocument uiDoc)
	{
		Init(uiDoc);
		var points = GetPoints();
		if (points.Any())
		{
			AddPoints(points);
		}
		else
		{
			_topoPointsCollector.UpdatePoints();
		}
	}

	/// <summary>
	/// The first ToList runs every CanBeAdded check before any factory call.
	/// </summary>
	private void AddPoints(IList<XYZ> points)
	{
		var topoPoints = _rTreeXyzComparer
			.InitialiseAndDistinct(points)
			.Where(x => _topoPointsCollector.CanBeAdded(x))
			.ToList()
			.Select(s =>
				_topoPointsFactory.GetTopoPoint(_doc, s))
			.ToList();

		_topoManager.AddTopoPointsToTopo(topoPoints);
		// The undo snapshot is taken after the points are added, so it captures the updated
		// topography.
		_undoRedoManager.AddToUndo();
		UpdatePreviewCreases();
	}

	/// <summary>
	/// Returns an empty list when Init reports failure, so Launch falls through to refreshing the
	/// collector without starting the import.
	/// </summary>
	private IList<XYZ> GetPoints()
	{
		var importPointsService = new ImportListStarter(_doc);
		var res = importPointsService.Init();
		if (!res)
		{
			return new List<XYZ>();
		}

		importPointsService.Start();
		return importPointsService.Points;
	}

	private void Init(Autodesk.Revit.UI.UIDocument uiDoc)
	{
		_doc = uiDoc.Document;
	}

	/// <summary>
	/// Crease previews change the document, so they get a separate transaction.
	/// </summary>
	private void UpdatePreviewCreases()
	{
		using var t = new Transaction(_doc, "Update previews");
		t.Start();
		_creaseManager.UpdatePreviewCreases();
		t.Commit();
	}
}
