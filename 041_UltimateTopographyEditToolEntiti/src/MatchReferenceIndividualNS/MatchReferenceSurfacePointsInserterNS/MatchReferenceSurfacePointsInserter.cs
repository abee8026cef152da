/*
 * Applies a set of picked points to selected topography surfaces and toposolids, either adding
 * them to each element's own points or replacing its surface with one built from them. Insert
 * opens an outer transaction group, and StartMainCommand first computes ReferenceGeometry objects
 * inside an inner group that is rolled back, so the preview and reference elements made for that
 * never persist. Only what the finaliser does afterwards is assimilated into one undo step. The
 * Add path builds a preview element for each selected element and appends the points to it. The
 * Replace path builds one reference element per element kind, caches it in _dict and shares it
 * across all selected elements of that kind. Init sets _doc, _uiApp and _dict at the start of
 * Insert, so every private method depends on Insert having run first.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.ToposolidFailurePreProcessorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSketchCurvesDefinesNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ReferenceToposolidCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointIdsStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoBordersDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoElementCreationFinaliserNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoElementFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidElementFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.PropertiesManagerNS;
using UltimateTopographyEditTool.Entities.MainSelectionProviderNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.MatchReferenceIndividualNS.MatchReferenceSurfacePointsInserterNS
{
	/// <summary>
	/// Keeps per-call state in fields; Dispose only swaps _dict for an empty dictionary and
	/// releases no Revit objects.
	/// </summary>
	internal class MatchReferenceSurfacePointsInserter : IMatchReferenceSurfacePointsInserter, IDisposable
	{
		private readonly ITopoElementMainFactory _topoElementMainFactory;

		private readonly ITopoElementCreationFinaliser _topoElementCreationFinaliser;

		private readonly IPropertiesManager _propertiesManager;

		private readonly IReferenceToposolidCreator _referenceToposolidCreator;

		private readonly IInitialSketchCurvesDefines _initialSketchCurvesDefines;

		private readonly ITopoPointsCollector _topoPointsCollector;

		private readonly IToposolidFailurePreProcessor _toposolidFailurePreProcessor;

		private readonly IToposolidElementCreator _toposolidElementCreator;

		private readonly ITopoBordersAnalyser _topoBordersAnalyser;

		private readonly IRTreeXYZComparer _rTreeXyzComparer;

		private readonly ITemporaryPointsStorage _temporaryPointsStorage;

		private Document _doc;

		private UIApplication _uiApp;

		/// <summary>
		/// Replace-path cache keyed by element kind; a stored null marks a failed creation, so
		/// later elements of that kind are skipped rather than rebuilt.
		/// </summary>
		private Dictionary<TopoElemType, ITopoElement> _dict;

		public MatchReferenceSurfacePointsInserter(
			ITopoElementMainFactory topoElementMainFactory,
			ITopoElementCreationFinaliser topoElementCreationFinaliser,
			IPropertiesManager propertiesManager,
			IReferenceToposolidCreator referenceToposolidCreator,
			IInitialSketchCurvesDefines initialSketchCurvesDefines,
			ITopoPointsCollector topoPointsCollector,
			IToposolidFailurePreProcessor toposolidFailurePreProcessor,
			IToposolidElementCreator toposolidElementCreator,
			ITopoBordersAnalyser topoBordersAnalyser,
			IRTreeXYZComparer rTreeXyzComparer,
			ITemporaryPointsStorage temporaryPointsStorage)
		{
			this._topoElementMainFactory = topoElementMainFactory;
			this._topoElementCreationFinaliser = topoElementCreationFinaliser;
			this._propertiesManager = propertiesManager;
			this._referenceToposolidCreator = referenceToposolidCreator;
			this._initialSketchCurvesDefines = initialSketchCurvesDefines;
			this._topoPointsCollector = topoPointsCollector;
			this._toposolidFailurePreProcessor = toposolidFailurePreProcessor;
			this._toposolidElementCreator = toposolidElementCreator;
			this._topoBordersAnalyser = topoBordersAnalyser;
			this._rTreeXyzComparer = rTreeXyzComparer;
			this._temporaryPointsStorage = temporaryPointsStorage;
		}

		public void Insert(UIApplication uiApplication,
						   IList<ElementId> ids,
						   IList<XYZ> points,
						   MatchReferenceSurfaceType insertType)
		{
			// Must run before the transaction group is created, because the group needs _doc.
			this.Init(uiApplication);

			// The group name comes from the multi-language manager, so the undo entry shows
			// localized text.
			string transactionName = IoCContainer.ResolveMain<IMultiLangManager>()
												 .GetValue(MultiLangKey.DoMatchingResultingSurfacePoints);

			using TransactionGroup transGroup = new(this._doc);
			transGroup.Start(transactionName);

			this.StartMainCommand(ids, points, insertType);

			// Cleared just before Assimilate, so failures raised while the group is merged are not
			// forced into modal handling.
			transGroup.IsFailureHandlingForcedModal = false;

			// Merges every transaction committed inside the group into a single undo entry.
			transGroup.Assimilate();
		}

		private void StartMainCommand(IList<ElementId> ids,
									  IList<XYZ> points,
									  MatchReferenceSurfaceType insertType)
		{
			// An empty result means no selected element produced usable geometry; the group is
			// then assimilated with nothing in it.
			IList<ReferenceGeometry> referenceGeometries = this.GetReferenceGeometriesWithTransGroup(ids, points, insertType);

			if (referenceGeometries.Any() == false)
			{
				return;
			}

			this.RebuildElements(referenceGeometries);
		}

		private void RebuildElements(IList<ReferenceGeometry> referenceGeometries)
		{
			// Runs before Finalise, on the same list of geometries.
			this._topoElementCreationFinaliser.CheckReferenceGeometriesForExtrapolation(this._uiApp, referenceGeometries);

			this._topoElementCreationFinaliser.Finalise(this._uiApp, referenceGeometries);
		}

		private IList<ReferenceGeometry> GetReferenceGeometriesWithTransGroup(IList<ElementId> ids,
																					 IList<XYZ> points,
																					 MatchReferenceSurfaceType insertType)
		{
			using TransactionGroup transactionGroup = new(this._doc);
			// Everything committed inside this group is undone at the rollback below, including
			// transactions committed by CreatePreviewElement and InitTopoElementsDicionary.
			transactionGroup.Start("Temp");
			transactionGroup.IsFailureHandlingForcedModal = false;

			IList<ReferenceGeometry> res = this.GetReferenceGeometries(ids, points, insertType);

			// The returned ReferenceGeometry objects still hold the wrappers, curves and point
			// lists gathered before the rollback.
			transactionGroup.RollBack();

			return res;
		}

		private IList<ReferenceGeometry> GetReferenceGeometries(IList<ElementId> ids,
																IList<XYZ> points,
																MatchReferenceSurfaceType insertType)
		{
			if (insertType == MatchReferenceSurfaceType.Add)
			{
				return this.GetReferenceGeometriesByAdd(ids, points);
			}

			if (insertType == MatchReferenceSurfaceType.Replace)
			{
				return this.GetReferenceGeometriesByReplace(ids, points);
			}

			// Any value other than Add or Replace ends here.
			throw new ArgumentOutOfRangeException(nameof(insertType), insertType, null);
		}

		/* ADD */

		private IList<ReferenceGeometry> GetReferenceGeometriesByAdd(IList<ElementId> ids, IList<XYZ> points)
		{
			// Where keeps duplicate ids, so a topography surface selected twice gets two
			// geometries.
			List<ElementId> topographySurfaceIds = ids.Where(this.IsTopographySurface).ToList();
			// Everything that is not a topography surface goes to the toposolid path, including
			// ids of other element kinds. Except also drops duplicate ids.
			List<ElementId> toposolidIds = ids.Except(topographySurfaceIds).ToList();

			// Topography results come first in the combined list, then toposolid results.
			List<ReferenceGeometry> referenceGeometries = this.GetReferenceGeometriesByAddTopography(topographySurfaceIds, points)
														  .Concat(this.GetReferenceGeometriesByAddToposolid(toposolidIds, points))
														  .ToList();
			return referenceGeometries;
		}

		private IEnumerable<ReferenceGeometry> GetReferenceGeometriesByAddToposolid(List<ElementId> toposolidIds, IList<XYZ> points)
		{
			using Transaction transaction = new(this._doc);
			// Temporary mode is on before any points are added, so the points added in this
			// transaction can be cleared by RemoveTemporaryPoints afterwards.
			this._temporaryPointsStorage.SetTemporaryMode(true);

			transaction.Start("TempNewProject");
			// Attaches the failure preprocessor to this transaction before any element is touched.
			this._toposolidFailurePreProcessor.Set(transaction);

			List<ReferenceGeometry> referenceGeometries = toposolidIds.Select(s => this.GetAddReferenceGeometry(s, points))
															.Where(x => x != null)
															.ToList();

			// Undoes the point edits that AddPointsMain made on the real toposolids; the
			// geometries already hold what they need.
			transaction.RollBack();

			this._temporaryPointsStorage.SetTemporaryMode(false);
			this._temporaryPointsStorage.RemoveTemporaryPoints();
			return referenceGeometries;
		}

		private IList<ReferenceGeometry> GetReferenceGeometriesByAddTopography(List<ElementId> topographySurfaceIds, IList<XYZ> points)
		{
			// No transaction is opened here, so CreatePreviewElement opens and commits its own one
			// for each surface.
			return topographySurfaceIds.Select(s => this.GetAddReferenceGeometry(s, points))
									   .Where(x => x != null)
									   .ToList();
		}

		private bool IsTopographySurface(ElementId elementId)
		{
			return this._doc.GetElement(elementId) is TopographySurface;
		}

		private ReferenceGeometry GetAddReferenceGeometry(ElementId elementId, IList<XYZ> points)
		{
			// Initial properties are set only for non-topography elements, which on this path
			// means toposolids and other non-surface ids.
			if (this.IsTopographySurface(elementId) == false)
			{
				this._propertiesManager.SetInitialProperties(elementId);
			}

			// Инициализирующее событие
			// Без него дальше может прилететь исключение при парсинге координат из тополистов
			ITopoElement element = this.CreatePreviewElement(elementId);

			// Callers filter out null results, so an invalid element is silently left out.
			if (element == null || element.IsElemValid() == false)
			{
				return null;
			}

			// Bound before the points are added; GetInitialPoints is read from it at the end for
			// the ReferenceGeometry.
			this._topoPointsCollector.SetElement(element, false);

			// Merges points that lie within RoundedData.DoubleTol of each other. This runs once
			// per element even though the input list is the same each time.
			IList<XYZ> resultPoints = this._rTreeXyzComparer.InitialiseAndDistinct(points, RoundedData.DoubleTol, true);
			// The curves are read before AddPointsMain changes the element.
			IList<Curve> sketchCurves = this.GetSketchCurves(elementId);

			element.AddPointsMain(resultPoints);

			if (this.IsTopographySurface(elementId) == false)
			{
				// Regenerates after the toposolid edit; topography surfaces skip this step.
				this._doc.Regenerate();
			}

			return new ReferenceGeometry(element, elementId, sketchCurves, this._topoPointsCollector.GetInitialPoints());
		}

		private ITopoElement CreatePreviewElement(ElementId elementId)
		{
			using Transaction transaction = new(this._doc);
			ITopoElement resElem;
			// On the toposolid Add path a transaction is already open, so IsModifiable is true and
			// the element is created directly; on the topography path it is false, so a
			// transaction is opened here.
			bool isModifiableMode = this._doc.IsModifiable;

			if (isModifiableMode == false)
			{
				transaction.Start("TempNewProject");
				this._toposolidFailurePreProcessor.Set(transaction);
			}

			resElem = this._topoElementMainFactory.CreatePreviewTopoElement(this._doc, elementId);

			if (isModifiableMode == false)
			{
				// This commit is still undone later by the rollback of the outer "Temp" group.
				transaction.Commit();
			}

			return resElem;
		}

		/* REPLACE */

		private IList<ReferenceGeometry> GetReferenceGeometriesByReplace(IList<ElementId> ids, IList<XYZ> points)
		{
			// Fills the cache in its own committed transaction, so the reference elements exist
			// before the transaction below starts.
			this.InitTopoElementsDicionary(ids, points);

			using Transaction transaction = new(this._doc);
			this._temporaryPointsStorage.SetTemporaryMode(true);
			// The preprocessor is attached before Start here, whereas the Add path attaches it
			// after Start.
			this._toposolidFailurePreProcessor.Set(transaction);

			transaction.Start("TempOldProject");

			List<ReferenceGeometry> referenceGeometries = ids.Select(this.GetReplaceReferenceGeometry)
															 .Where(x => x != null)
															 .ToList();

			// Undoes the changes made while the geometries were built; the reference elements
			// committed earlier go away only with the outer group's rollback.
			transaction.RollBack();

			this._temporaryPointsStorage.SetTemporaryMode(false);
			this._temporaryPointsStorage.RemoveTemporaryPoints();

			return referenceGeometries;
		}

		private void InitTopoElementsDicionary(IList<ElementId> ids, IList<XYZ> points)
		{
			using (Transaction transaction = new(this._doc))
			{
				this._toposolidFailurePreProcessor.Set(transaction);

				transaction.Start("TempOldProject");

				foreach (ElementId elementId in ids)
				{
					// Elements that are neither toposolids nor topography surfaces get no
					// reference element.
					TopoElemType topoElemType = this.GetTopoElemType(elementId);

					if (topoElemType.Equals(TopoElemType.Empty))
					{
						continue;
					}

					// Only the first element of each kind triggers creation. For example, three
					// toposolids share one reference toposolid built from the same points.
					this.GetOrCreateTopoElement(elementId, topoElemType, points);
				}

				transaction.Commit();
			}

			if (this._dict.ContainsKey(TopoElemType.Toposolid))
			{
				// If the first transaction flagged a slab shape editor failure, the cached
				// toposolid is rebuilt through CreateFromTopography and its entry is overwritten.
				if (this._toposolidFailurePreProcessor.IsSlabShapeEditorFailed)
				{
					this.CreateToposolidElementFromTopographyAndToDictionary(points);
				}
			}
		}

		private void CreateToposolidElementFromTopographyAndToDictionary(IList<XYZ> points)
		{
			using Transaction transaction = new(this._doc);

			this._toposolidFailurePreProcessor.Set(transaction);

			transaction.Start("TempOldToposolid");

			// The same tolerance merge as the other creation paths, applied before building from
			// topography.
			IList<XYZ> resultPoints = this._rTreeXyzComparer.InitialiseAndDistinct(points, RoundedData.DoubleTol, true);

			Toposolid elementReferenceToposolid = this._referenceToposolidCreator.CreateFromTopography(resultPoints);

			transaction.Commit();

			// If the failure flag is still set after this second attempt, null is cached, so every
			// toposolid is skipped in Replace.
			ITopoElement referenceElement = this._toposolidFailurePreProcessor.IsSlabShapeEditorFailed
				? null
				: this._toposolidElementCreator.Create(this._doc, elementReferenceToposolid, true);

			this._dict[TopoElemType.Toposolid] = referenceElement;
		}

		private ReferenceGeometry GetReplaceReferenceGeometry(ElementId elementId)
		{
			TopoElemType topoType = this.GetTopoElemType(elementId);

			if (topoType.Equals(TopoElemType.Empty))
			{
				return null;
			}

			// Kinds that were never cached yield no geometry.
			if (this._dict.ContainsKey(topoType) == false)
			{
				return null;
			}

			ITopoElement element = this._dict[topoType];

			if (element == null)
			{
				return null;
			}

			// Bound with the flag set to true, as on the other Replace-path bindings.
			this._topoPointsCollector.SetElement(element, true);

			IList<Curve> sketchCurves = this.GetSketchCurves(elementId);

			if (topoType.Equals(TopoElemType.Toposolid))
			{
				// Toposolid sketch curves are moved vertically to the toposolid's level plus its
				// offset.
				sketchCurves = this.ElevateSketchCurves(elementId, sketchCurves);
			}

			if (topoType.Equals(TopoElemType.Surface))
			{
				if (sketchCurves.Any() == false)
				{
					// A surface without sketch curves falls back to the border lines found by the
					// analyser.
					sketchCurves = this.GetTopographySurfaceBorders(elementId);
				}
			}

			// Replace passes an empty list of initial points, while Add passes the collector's
			// initial points.
			return new ReferenceGeometry(element, elementId, sketchCurves, new List<XYZ>());
		}

		private IList<Curve> ElevateSketchCurves(ElementId elementId, IList<Curve> sketchCurves)
		{
			if (sketchCurves.Any() == false)
			{
				return sketchCurves;
			}

			if (this._doc.GetElement(elementId) is not Toposolid toposolid)
			{
				return sketchCurves;
			}

			// Uses the Z of the first tessellated point of the first curve, or 0 when there is
			// none.
			double topoMarkElevation = sketchCurves.FirstOrDefault()?.Tessellate()?.FirstOrDefault()?.Z ?? 0;
			// A level that is missing or not a Level counts as elevation 0.
			double levelElevation = (this._doc.GetElement(toposolid.LevelId) as Level)?.ProjectElevation ?? 0;

			Parameter parameter = toposolid.get_Parameter(BuiltInParameter.HOST_OFFSET_FROM_LEVEL);
			double elevationParameter = parameter?.AsDouble() ?? 0;

			// Shift = level + offset - mark. For example, level 10, offset 2 and first point Z 5
			// give +7, which moves the curves to Z 12 in internal units.
			Transform transform = Transform.CreateTranslation(new XYZ(0, 0, levelElevation + elevationParameter - topoMarkElevation));
			return sketchCurves.Select(curve => curve.CreateTransformed(transform)).ToList();
		}

		private IList<Curve> GetTopographySurfaceBorders(ElementId elementId)
		{
			// Any non-surface element yields an empty curve list.
			if (this._doc.GetElement(elementId) is not TopographySurface topographySurface)
			{
				return new List<Curve>();
			}

			IList<List<Line>> borders = this._topoBordersAnalyser.GetBorders(topographySurface);
			// Flattens the grouped border lines into one list, so the grouping into separate
			// borders is lost.
			return borders.SelectMany(s => s).Cast<Curve>().ToList();
		}

		private IList<Curve> GetSketchCurves(ElementId elementId)
		{
			(IList<Curve> curves, _) = this._initialSketchCurvesDefines.Get(this._doc, elementId);

			// Returns only the curves; the second tuple value is discarded.
			return curves;
		}

		private ITopoElement GetOrCreateTopoElement(ElementId elementId, TopoElemType type, IList<XYZ> points)
		{
			if (this._dict.ContainsKey(type))
			{
				return this._dict[type];
			}

			ITopoElement element = this.CreateTopoElement(elementId, type, points);

			if (element != null)
			{
				if (this.IsTopographySurface(elementId) == false)
				{
					// Regenerates only after a successful non-surface creation.
					this._doc.Regenerate();
				}
			}

			// A null element is cached too, so a failed kind is not retried for later ids.
			this._dict[type] = element;

			return element;
		}

		private ITopoElement CreateTopoElement(ElementId elementId, TopoElemType topoElemType, IList<XYZ> points)
		{
			// Surface and Toposolid are the only kinds that get an element; any other kind returns
			// null.
			if (topoElemType == TopoElemType.Surface)
			{
				return this.CreateTopographySurfaceElementFromPoints(points);
			}

			if (topoElemType == TopoElemType.Toposolid)
			{
				return this.CreateToposolidElementFromPoints(elementId, points);
			}

			return null;
		}

		private ITopoElement CreateToposolidElementFromPoints(ElementId elementId, IList<XYZ> points)
		{
			if (this.IsTopographySurface(elementId) == false)
			{
				this._propertiesManager.SetInitialProperties(elementId);
			}

			// The same tolerance merge as the Add path, applied to the raw input points.
			IList<XYZ> resultPoints = this._rTreeXyzComparer.InitialiseAndDistinct(points, RoundedData.DoubleTol, true);

			// Passes an empty list of boundary loops.
			Toposolid referenceToposolid = this._referenceToposolidCreator.SmartCreate(this._doc, resultPoints, new List<CurveLoop>());

			if (referenceToposolid == null)
			{
				return null;
			}

			ITopoElement elem = this._toposolidElementCreator.Create(this._doc, referenceToposolid, true);

			// Rebinds the collector to the new element, after GetOrCreateTopoElement's caller loop
			// has moved past any earlier binding.
			this._topoPointsCollector.SetElement(elem, true);

			return elem;
		}

		private ITopoElement CreateTopographySurfaceElementFromPoints(IList<XYZ> points)
		{
			// Any exception from the point merge, TopographySurface.Create or the wrapper turns
			// into null, which is then cached for the Surface kind.
			try
			{
				IList<XYZ> resultPoints = this._rTreeXyzComparer.InitialiseAndDistinct(points, RoundedData.DoubleTol, true);

				TopographySurface referenceElement = TopographySurface.Create(this._doc, resultPoints);

				return new TopographySurfaceElement(this._doc, referenceElement);
			}
			catch
			{
				return null;
			}
		}

		private TopoElemType GetTopoElemType(ElementId elementId)
		{
			Element element = this._doc.GetElement(elementId);

			// Toposolid is tested before TopographySurface; anything else, including an id with no
			// element, maps to Empty.
			return element switch
			{
				Toposolid => TopoElemType.Toposolid,
				TopographySurface => TopoElemType.Surface,
				_ => TopoElemType.Empty,
			};
		}

		/* INITIALS */
		private void Init(UIApplication uiApp)
		{
			this._uiApp = uiApp;
			this._doc = uiApp.ActiveUIDocument.Document;

			// A fresh dictionary on each Insert call keeps reference elements from an earlier call
			// from being reused.
			this._dict = new Dictionary<TopoElemType, ITopoElement>();
		}

		public void Dispose()
		{
			// Only resets the cache; _doc and _uiApp keep their values until the next Init.
			this._dict = new Dictionary<TopoElemType, ITopoElement>();
		}
	}
}
