/*
 * Lets the user pick two border points on one boundary loop of a topography element, then passes
 * both points, that loop's points and curves, and the current preliminary path to the minimal
 * distance analyser, and returns the points it yields. Start checks the element, stores the UI and
 * document references, and builds the points tree. It then reads the border curve loops and turns
 * each loop into topo points in the same order, so a loop's index also finds its curves. Both
 * picks go through the temporary points selection manager with a border-point filter, and the
 * second pick also has the preliminary path builder and tab hook active around it. A cancelled or
 * rejected pick returns an empty list, and the first point is unhighlighted if it had been
 * highlighted.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointsSelectionManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PathAnalyserNS.MinimalDistanceAnalyserNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PathAnalyserNS.PreliminaryPathBuilderNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PathAnalyserNS.TabHookNS;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PathAnalyserNS
{
    using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

	internal partial class PathAnalyser : IPathAnalyser
	{
		private readonly ITopoPointsCollector _topoPointsCollector;
		private readonly IFiltersFactory _filtersFactory;
		private readonly IMinimalDistanceAnalyser _minimalDistanceAnalyser;
		private readonly ICurrentState _currentState;
		private readonly IPreliminaryPathBuilder _preliminaryPathBuilder;
		private readonly ITabHook _tabHook;
		private readonly IMultiLangManager _multiLangManager;
		private readonly ITemporaryPointsSelectionManager _temporaryPointsSelectionManager;
		private readonly ITopoManager _topoManager;

		private ITopoElement _topoElem;
		private UIApplication _uiApp;
		private Document _doc;
		private UIDocument _uiDoc;

		public PathAnalyser(ITopoPointsCollector topoPointsCollector, IFiltersFactory filtersFactory, IMinimalDistanceAnalyser minimalDistanceAnalyser,
			ICurrentState currentState, IPreliminaryPathBuilder preliminaryPathBuilder, ITabHook tabHook, IMultiLangManager multiLangManager, ITemporaryPointsSelectionManager temporaryPointsSelectionManager,
			ITopoManager topoManager)
		{
			_topoPointsCollector = topoPointsCollector;
			_filtersFactory = filtersFactory;
			_minimalDistanceAnalyser = minimalDistanceAnalyser;
			_currentState = currentState;
			_preliminaryPathBuilder = preliminaryPathBuilder;
			_tabHook = tabHook;
			_multiLangManager = multiLangManager;
			_temporaryPointsSelectionManager = temporaryPointsSelectionManager;
			_topoManager = topoManager;
		}

		public IList<XYZ> Start(UIApplication uiApplication, ITopoElement topoElement)
		{
			// An invalid element returns an empty list before any fields are set or the points
			// tree is built.
			if (!topoElement.IsElemValid())
			{
				return new List<XYZ>();
			}

			// This must run first because every helper below reads _uiApp, _uiDoc, _doc and
			// _topoElem from these fields, which keep the values from the most recent call.
			InitVariables(uiApplication, topoElement);

			// The finally block disposes this result, so it lives only for this call; the ?. there
			// allows it to be null.
			var oldElementGeometryCalculatingResult = topoElement.InitPointsTree();

			try
			{
			var borderCurves = GetBorderCurves();
			var firstPoint = GetFirstTopoPoint();
			var setsOfPoints = GetSetsOfPoints(borderCurves);

			if (firstPoint is null)
			{
				return new List<XYZ>();
			}

			HighlightPoint(firstPoint);

			// The first loop that contains the picked point is used; if no loop contains it, the
			// result is null and the run is abandoned.
			var mySetOfPoints = GetSetOfPoints(setsOfPoints, firstPoint);

			if (mySetOfPoints is null)
			{
				UnhighlightPoint(firstPoint);

				return new List<XYZ>();
			}

			// IndexOf looks for the exact list object returned by GetSetOfPoints, so it gives that
			// loop's position.
			var myBorderCurves = borderCurves[setsOfPoints.IndexOf(mySetOfPoints)];

			var secondPoint = GetSecondTopoPoint(mySetOfPoints, firstPoint, myBorderCurves);

			if (secondPoint is null)
			{
				UnhighlightPoint(firstPoint);

				return new List<XYZ>();
			}

			// Only the points part of the analyser's result is returned; the preliminary path is
			// read from the shared current state at this moment.
			return _minimalDistanceAnalyser.GetPoints(firstPoint, secondPoint, mySetOfPoints, myBorderCurves, _currentState.PreliminaryPath).points;
			}
			finally
			{
				oldElementGeometryCalculatingResult?.Dispose();
			}
		}

		private void UnhighlightPoint(ITopoPoint firstTopoPoint)
		{
			firstTopoPoint.Unhighlight();
		}

		private void HighlightPoint(ITopoPoint firstTopoPoint)
		{
			firstTopoPoint.Highlight();
		}

		private IList<ITopoPoint> GetSetOfPoints(IList<IList<ITopoPoint>> setOfTopoPoints, ITopoPoint firstTopoPoint)
		{
			// Membership depends on ITopoPoint's Equals and GetHashCode, because each loop is
			// copied into a HashSet for the test.
			return setOfTopoPoints.FirstOrDefault(x => new HashSet<ITopoPoint>(x).Contains(firstTopoPoint));
		}

		private ITopoPoint GetFirstTopoPoint()
		{
			try
			{
				// Hooks are switched on, and temporary points are limited to those the topo
				// manager reports as boundary points.
				_temporaryPointsSelectionManager.PrepareSelection(_uiApp, new TemporaryPointsSelectionSettings()
				{
					ActivateHooks = true,
					TopoFilter = IsBorderPoint
				});

				var reference = _uiDoc.Selection.PickObject(ObjectType.PointOnElement, _filtersFactory.BorderTopoPointsSelectionFilter,
					_multiLangManager.GetValue(MultiLangKey.TooltipClickOnBorderOfSlab));

				return GetTopoPointFromReference(reference);
			}
			catch (Exception)
			{
				// Any exception, including a cancelled PickObject, becomes null, which makes Start
				// return an empty list.
				return null;
			}
			finally
			{
				// This runs after every pick attempt, whether it succeeded or failed.
				_temporaryPointsSelectionManager.Finish();
			}
		}

		/// <summary>
		/// The second pick takes a border point of the first point's own loop; the tab hook lets the
		/// user switch the path while picking. Anything else (another loop, the first point again,
		/// a cancelled pick) gives null.
		/// </summary>
		private ITopoPoint GetSecondTopoPoint(IList<ITopoPoint> setOfPoints, ITopoPoint firstPoint, IList<Curve> borderCurves)
		{
			// Both are set up before the pick so they are active while the user picks; the finally
			// block undoes them in reverse order.
			_preliminaryPathBuilder.Init(_doc);
			_tabHook.Register(_uiApp);
			try
			{
				_temporaryPointsSelectionManager.PrepareSelection(_uiApp, new TemporaryPointsSelectionSettings()
				{
					ActivateHooks = true,
					TopoFilter = IsBorderPoint
				});

				var reference = _uiDoc.Selection.PickObject(ObjectType.PointOnElement, _filtersFactory.BorderTopoPointsSelectionFilter,
					_multiLangManager.GetValue(MultiLangKey.TooltipClickOnBorderOfSlab));

				var secondPoint = GetTopoPointFromReference(reference);

				// Unlike the HashSet test in GetSetOfPoints, this Contains is a linear scan of the
				// loop's points.
				if (secondPoint is null || secondPoint.Equals(firstPoint) || !setOfPoints.Contains(secondPoint))
				{
					return null;
				}

				return secondPoint;
			}
			catch (Exception)
			{
				return null;
			}
			finally
			{
				_temporaryPointsSelectionManager.Finish();
				_tabHook.Unregister();
				_preliminaryPathBuilder.Reset();
			}
		}

		private bool IsBorderPoint(TemporaryGraphicTopoPoint temporarypoint)
		{
			return _topoManager.IsBoundaryPoint(temporarypoint.XYZPoint);
		}

		private ITopoPoint GetTopoPointFromReference(Reference reference)
		{
			// The picked reference is resolved to its element, and the element's Point geometry
			// gives a coordinate that the collector maps to an existing topo point, or to null.
			var element = _doc.GetElement(reference);

			var point = GetPointFromElement(element);

			if (point is null)
			{
				return null;
			}

			var topoPoint = _topoPointsCollector.GetTopoPointByPoint(point);

			return topoPoint;
		}

		private XYZ GetPointFromElement(Element element)
		{
			// Only the first Point in the element's geometry is used; an element without one
			// yields null.
			var geom = element.get_Geometry(new Options()).FirstOrDefault(x => x is Autodesk.Revit.DB.Point) as Autodesk.Revit.DB.Point;

			if (geom is null)
			{
				return null;
			}

			return geom.Coord;
		}

		private IList<IList<ITopoPoint>> GetSetsOfPoints(IList<IList<Curve>> setOfCurves)
		{
			return setOfCurves.Select(GetTopoPointsFromSet).ToList();
		}

		private IList<ITopoPoint> GetTopoPointsFromSet(IList<Curve> curves)
		{
			// Points the collector cannot match are dropped, so a loop's topo points can be fewer
			// than its endpoints.
			var topoPoints = GetPointsFromCurves(curves).Select(_topoPointsCollector.GetTopoPointByPoint).Where(x => x is not null).ToList();

			return topoPoints;
		}

		private IList<XYZ> GetPointsFromCurves(IList<Curve> curves)
		{
			// A loop of n curves gives n+1 points: the first curve's start and then every curve's
			// end. For example, A→B, B→C, C→A gives A, B, C, A. First() throws on an empty loop.
			var first = new List<XYZ> { curves.First().GetEndPoint(0) };

			var points = curves.Select(s => s.GetEndPoint(1)).ToList();

			first.AddRange(points);

			return first;
		}

		private IList<IList<Curve>> GetBorderCurves()
		{
			var curves = _topoElem.GetCurveBorders();

			return curves;
		}

		private void InitVariables(UIApplication uiApplication, ITopoElement topo)
		{
			_uiApp = uiApplication;
			_uiDoc = uiApplication.ActiveUIDocument;
			// The document comes from the active UI document, so GetElement and both picks work on
			// the same active document.
			_doc = uiApplication.ActiveUIDocument.Document;
			_topoElem = topo;
		}
	}
}
