/*
 * Rebuilds isogypsum cross-line text notes whenever a curve element carrying a certain
 * extensible-storage entity is added or deleted. It acts as a Revit dynamic updater and does
 * nothing while the flag set by the synchronize-with-central handlers is on. On deletions, Execute
 * first trims each key cross-line data storage's isogypsum list and deletes storages left without
 * a view or without isogypsums. It then deletes matching elevation text notes, regenerates, and
 * re-runs a cross search per key storage at the drawing view's elevation to recreate the notes.
 * The search vector comes from a linked planar storage, defaulting to straight down.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.ExtensibleStorage;
using ML2.Entities.CrossLine;
using ML2.Entities.IsogypsumNotes;
using ML2.NewPickObjectAndOptionsBar.DrawLineInReferencePlan;
using ML2.NewPickObjectAndOptionsBar.Main;
using SpecialObjects.Walls;
using StorageClasses;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ML2.Entities.Updaters
{
	public class IsogypsumsByFloorCreationUpdater : IElementUpdater
	{
		private readonly IIsogypsumElevationTextNoteStorage elevationTextNoteStorage;
		private readonly IModelQueryFactory modelQueryFactory;
		private readonly IIsogypsumsCrosslineTextNotesBuilder crosslineTextNotesBuilder;
		private readonly ICrossLineIntersectionCollector crossLineIntersectionCollector;
		private readonly UpdaterId updaterId;
		/// <summary>
		/// Set true by SynchronisationStarted and false by SynchronisationFinished; while true,
		/// Execute returns before touching the document.
		/// </summary>
		private bool isSynchronisation;

		public IsogypsumsByFloorCreationUpdater(AddInId addInId, IIsogypsumElevationTextNoteStorage elevationTextNoteStorage, IModelQueryFactory modelQueryFactory, IIsogypsumsCrosslineTextNotesBuilder crosslineTextNotesBuilder, ICrossLineIntersectionCollector crossLineIntersectionCollector)
		{
			this.elevationTextNoteStorage = elevationTextNoteStorage;
			this.modelQueryFactory = modelQueryFactory;
			this.crosslineTextNotesBuilder = crosslineTextNotesBuilder;
			this.crossLineIntersectionCollector = crossLineIntersectionCollector;
			// The updater id pairs the add-in id with this fixed GUID, and Revit recognises the
			// updater by that pair, so a different GUID makes it a different updater.
			this.updaterId = new UpdaterId(addInId, new Guid("6f884158-9dd1-46e7-8c21-8aa5a7f69ed2"));
			this.isSynchronisation = false;
		}

		public void Execute(UpdaterData data)
		{
			if (this.isSynchronisation)
			{
				return;
			}

			Document document = data.GetDocument();

			var addedElementIds = new HashSet<ElementId>(data.GetAddedElementIds());
			// Only additions and deletions trigger this updater, so an empty added set means the
			// trigger was deletions alone (UpdateIsogypsums); any addition selects DrawIsogypsums.
			ML2.Common.Data.Mode = !addedElementIds.Any() ? Common.Mode.UpdateIsogypsums : Common.Mode.DrawIsogypsums;

			var deletedElementIds = data.GetDeletedElementIds().ToList();
			// Trimming runs only when something was deleted and before notes are rebuilt, so the
			// loop below reads the already trimmed lists and no longer finds storages deleted
			// there.
			if (deletedElementIds.Any())
			{
				HandleIsogypsumsConnectedToCrossLineBuildings(document);
			}

			// Only text notes tied to an isogypsum identity still present in the model are
			// removed; notes for the current crossings are recreated by the loop below.
			var isogypsumTextNotesIds = this.GetIsogypsumElevationTextNotes(document).Select(t => t.Id).ToList();
			if (isogypsumTextNotesIds.Any())
			{
				document.Delete(isogypsumTextNotesIds);
				// Regenerating after the deletion lets the following geometry searches run against
				// the updated model.
				document.Regenerate();
      }

			Schema crossLineDataSchema = Schema.Lookup(new Guid(AppResources.ei()));
			var crossLineKeyIds = this.GetCrossLineDataStorages(document).ToList();
			var isogypsumsIdsToDelete = new List<ElementId>();
			foreach (DataStorage crossLineDataStorage in crossLineKeyIds)
			{
				var keyCrossLinesEntity = crossLineDataStorage.GetEntity(crossLineDataSchema);
				// A storage without data for this schema yields an entity whose Schema is null,
				// and such storages are skipped.
				if (keyCrossLinesEntity.Schema == null)
				{
					continue;
				}

				// Get Isogypsums linked to the view
				View? drawingView = document.GetElement(keyCrossLinesEntity.Get<ElementId>(KeyCrossLinesEntity.DrawingViewPropertyName)) as View;
				// Entries holding the invalid id value -1 are dropped; the set gives fast Contains
				// checks when intersections are filtered below.
				var isogypsumsIds = new HashSet<ElementId>(keyCrossLinesEntity.Get<IList<ElementId>>(KeyCrossLinesEntity.IsogypsumsByDrawingViewPropertyName).Where(id => id.GetIdValue() != -1));

				XYZ? keyCrossLinesVector = this.GetKeyCrossLinesVector(document, crossLineDataStorage.Id);
				if (keyCrossLinesVector == null)
				{
					// With no matching planar storage the search direction falls back to straight
					// down, (0, 0, -1).
					keyCrossLinesVector = XYZ.BasisZ.Negate();
				}

				// Storages whose drawing view no longer exists get no notes here; this loop does
				// not delete them.
				if (drawingView != null)
				{
					// Get search line
					XYZ firstPoint = keyCrossLinesEntity.Get<XYZ>(KeyCrossLinesEntity.FirstPointPropertyName, UnitTypeId.Feet);
					XYZ secondPoint = keyCrossLinesEntity.Get<XYZ>(KeyCrossLinesEntity.SecondPointPropertyName, UnitTypeId.Feet);
					// searchLine keeps the stored Z values and is what the note builder receives;
					// only the search copies below are moved to the view's elevation.
					var searchLine = Line.CreateBound(firstPoint, secondPoint);

					IReadOnlyCollection<CrossLineIntersection>? intersections = null;

					// Check if the view is 3D
					if (drawingView is View3D view3D)
					{
						// In a 3D view both endpoints are lifted to the view's maximum elevation,
						// keeping X and Y; for example, (0,0,0)-(10,0,0) with a maximum of 30
						// becomes (0,0,30)-(10,0,30).
						double maxElevation = ML2.NewPickObjectAndOptionsBar.DrawLineInReferencePlan.View3DSketchPlaneFactory.GetMaxElevationOnView(document, view3D);
						var secondSearchLine = Line.CreateBound(new XYZ(firstPoint.X, firstPoint.Y, maxElevation), new XYZ(secondPoint.X, secondPoint.Y, maxElevation));
						// The vector is passed by ref, so the search may replace it, and the
						// builder then receives the updated vector.
						intersections = CrossSearchBL.GetCurvesByCrossing(document, secondSearchLine, ref keyCrossLinesVector, false);
					}
					else if (drawingView is ViewPlan viewPlan)
					{
						// A plan view uses an elevation taken from its view range instead of a
						// view maximum.
						double elevation = ML2.NewPickObjectAndOptionsBar.DrawLineInReferencePlan.ViewPlanSketchPlaneFactory.GetElevationFromRange(document, viewPlan);
						var secondSearchLine = Line.CreateBound(new XYZ(firstPoint.X, firstPoint.Y, elevation), new XYZ(secondPoint.X, secondPoint.Y, elevation));
						intersections = CrossSearchBL.GetCurvesByCrossing(document, secondSearchLine, ref keyCrossLinesVector, false);
					}

					// Views that are neither 3D nor plan views leave intersections null, so no
					// notes are made for them.
					if (intersections != null)
					{
						// Only crossings with isogypsums already stored on this key line count,
						// and curves added in this same change are excluded; for example, stored
						// {A, B}, added {B} and crossings {A, B, C} leave only A.
						var availableIntersections = intersections.Where(i => !addedElementIds.Contains(i.ReferenceId)).Where(i => isogypsumsIds.Contains(i.ReferenceId)).ToList();

						if (availableIntersections != null)
						{
							if (availableIntersections.Any())
							{
								if (availableIntersections.Any())
								{
									this.crosslineTextNotesBuilder.CreateIsogypsumCrosslineTextNotes(drawingView, searchLine, availableIntersections, keyCrossLinesVector, false);
								}
							}
						}
					}
				}
			}

			if (isogypsumsIdsToDelete.Any())
			{
				document.Delete(isogypsumsIdsToDelete);
			}
		}

		/// <summary>
		/// Scans the additional cross-line storages for a planar entity whose initial element id
		/// equals the given key storage id, comparing ids by their string form, and returns that
		/// entity's vector in feet. The first match wins, and the result is null when nothing
		/// matches.
		/// </summary>
		private XYZ? GetKeyCrossLinesVector(Document document, ElementId dataStorageId)
		{
			XYZ? result = null;

			Schema planarCrossLineDataStorageSchema = Schema.Lookup(new Guid(GuidStorage.PlanarCrossLineDataStorageSchemaGuid));
			FilteredElementCollector collector = new FilteredElementCollector(document);
			ElementFilter elementFilter = modelQueryFactory.CreateAdditionalCrossLineDataStoragesFilter();
			// Each call collects all additional storages again, so callers that run once per key
			// storage repeat this scan every time.
			List<DataStorage> dataStoragesCollection = collector.WherePasses(elementFilter).Cast<DataStorage>().ToList();

			foreach (DataStorage crossLineDataStorage in dataStoragesCollection)
			{
				var crossLineDataStorageEntity = crossLineDataStorage.GetEntity(planarCrossLineDataStorageSchema);
				if (crossLineDataStorageEntity.Schema == null)
				{
					continue;
				}

				ElementId entityKeyDataStorageId = crossLineDataStorageEntity.Get<ElementId>(PlanarCrossLineDataStorageEntity.CrossLineInitialElemIdPropertyName);

				if (entityKeyDataStorageId.ToString() == dataStorageId.ToString())
				{
					XYZ keyCrossLinesVector = crossLineDataStorageEntity.Get<XYZ>(PlanarCrossLineDataStorageEntity.VectorPropertyName, UnitTypeId.Feet);
					result = keyCrossLinesVector;
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// Trims each key storage's isogypsum list to the isogypsums its line still crosses. Key
		/// storages whose view is gone, whose list is empty, or whose line crosses none of its
		/// isogypsums are collected by data storage id and deleted in one call after the loop has
		/// finished reading.
		/// </summary>
		private void HandleIsogypsumsConnectedToCrossLineBuildings(Document document)
		{
			List<ElementId> isogypsumsWithoutKeyCrossLineBuildingIds = new List<ElementId>();
			Schema keyCrossLinesSchema = Schema.Lookup(new Guid(AppResources.ei()));
			var keyCrossLinesDataStorages = this.GetCrossLineDataStorages(document).ToList();

			foreach (DataStorage keyCrossLinesDataStorage in keyCrossLinesDataStorages)
			{
				XYZ? keyCrossLinesVector = this.GetKeyCrossLinesVector(document, keyCrossLinesDataStorage.Id);
				if (keyCrossLinesVector == null)
				{
					keyCrossLinesVector = XYZ.BasisZ.Negate();
				}

				var keyCrossLinesEntity = keyCrossLinesDataStorage.GetEntity(keyCrossLinesSchema);
				if (keyCrossLinesEntity.Schema == null)
				{
					continue;
				}

				View? drawingView = document.GetElement(keyCrossLinesEntity.Get<ElementId>(KeyCrossLinesEntity.DrawingViewPropertyName)) as View;
				if (drawingView == null)
				{
					// A missing drawing view marks the key storage itself for deletion.
					isogypsumsWithoutKeyCrossLineBuildingIds.Add(keyCrossLinesDataStorage.Id);
					continue;
				}

				HashSet<ElementId>? isogypsumsIds = new HashSet<ElementId>(keyCrossLinesEntity.Get<IList<ElementId>>(KeyCrossLinesEntity.IsogypsumsByDrawingViewPropertyName).Where(id => id.GetIdValue() != -1));

				// If there are no isogypsums, the key cross line is redundant and will be deleted later.
				if (!isogypsumsIds.Any())
				{
					isogypsumsWithoutKeyCrossLineBuildingIds.Add(keyCrossLinesDataStorage.Id);
					continue;
				}

				var intersectionsByKeyCrossLine = new List<ElementId>();

				// The cross search runs once per stored isogypsum with the same line, and the
				// vector updated by one search through ref is the input of the next.
				foreach (ElementId isogypsumId in isogypsumsIds)
				{
					XYZ firstPoint = keyCrossLinesEntity.Get<XYZ>(KeyCrossLinesEntity.FirstPointPropertyName, UnitTypeId.Feet);
					XYZ secondPoint = keyCrossLinesEntity.Get<XYZ>(KeyCrossLinesEntity.SecondPointPropertyName, UnitTypeId.Feet);
					var searchLine = Line.CreateBound(firstPoint, secondPoint);

					IReadOnlyCollection<CrossLineIntersection>? intersections = null;

					if (drawingView is View3D view3D)
					{
						double maxElevation = ML2.NewPickObjectAndOptionsBar.DrawLineInReferencePlan.View3DSketchPlaneFactory.GetMaxElevationOnView(document, view3D);
						var secondSearchLine = Line.CreateBound(new XYZ(firstPoint.X, firstPoint.Y, maxElevation), new XYZ(secondPoint.X, secondPoint.Y, maxElevation));
						intersections = CrossSearchBL.GetCurvesByCrossing(document, secondSearchLine, ref keyCrossLinesVector, false);
					}
					else if (drawingView is ViewPlan viewPlan)
					{
						double elevation = ML2.NewPickObjectAndOptionsBar.DrawLineInReferencePlan.ViewPlanSketchPlaneFactory.GetElevationFromRange(document, viewPlan);
						var secondSearchLine = Line.CreateBound(new XYZ(firstPoint.X, firstPoint.Y, elevation), new XYZ(secondPoint.X, secondPoint.Y, elevation));
						intersections = CrossSearchBL.GetCurvesByCrossing(document, secondSearchLine, ref keyCrossLinesVector, false);
					}

					if (intersections != null)
					{
						// A hit counts only if its reference is the isogypsum of this iteration.
						var availableWallsAndSlabsIntersections = intersections.Where(i => i.ReferenceId == isogypsumId).ToList();

						if (availableWallsAndSlabsIntersections != null)
						{
							if (availableWallsAndSlabsIntersections.Any())
							{
								intersectionsByKeyCrossLine.Add(isogypsumId);
							}
						}
					}
				}

				if (!intersectionsByKeyCrossLine.Any())
				{
					isogypsumsWithoutKeyCrossLineBuildingIds.Add(keyCrossLinesDataStorage.Id);
				}
				else
				{
					// Writing the surviving ids back and then calling SetEntity stores the change
					// on the element, because editing the Entity alone does not persist; for
					// example, stored {A, B, C} with only A and C still crossed becomes {A, C}.
					keyCrossLinesEntity.Set<IList<ElementId>>(KeyCrossLinesEntity.IsogypsumsByDrawingViewPropertyName, intersectionsByKeyCrossLine);
					keyCrossLinesDataStorage.SetEntity(keyCrossLinesEntity);
				}
			}

			if (isogypsumsWithoutKeyCrossLineBuildingIds.Any())
			{
				document.Delete(isogypsumsWithoutKeyCrossLineBuildingIds);
			}
		}

		private void DeleteKeyLinesConnectedIsogypsums(Document document)
		{
			List<ElementId> isogypsumsWithoutKeyCrossLineBuilding1Ids = new List<ElementId>();
			Schema keyCrossLinesSchema = Schema.Lookup(new Guid(AppResources.ei()));
			var keyCrossLinesDataStorages = this.GetCrossLineDataStorages(document).ToList();

			foreach (DataStorage keyCrossLinesDataStorage in keyCrossLinesDataStorages)
			{
				var keyCrossLinesEntity = keyCrossLinesDataStorage.GetEntity(keyCrossLinesSchema);
				if (keyCrossLinesEntity.Schema == null)
				{
					continue;
				}

				View? drawingView = document.GetElement(keyCrossLinesEntity.Get<ElementId>(KeyCrossLinesEntity.DrawingViewPropertyName)) as View;
				if (drawingView == null)
				{
					isogypsumsWithoutKeyCrossLineBuilding1Ids.Add(keyCrossLinesDataStorage.Id);
					continue;
				}

				var isogypsumsIds = new HashSet<ElementId>(keyCrossLinesEntity.Get<IList<ElementId>>(KeyCrossLinesEntity.IsogypsumsByDrawingViewPropertyName).Where(id => id.GetIdValue() != -1));
			}
		}

		public UpdaterId GetUpdaterId()
		{
			return this.updaterId;
		}

		/// <summary>
		/// Revit runs updaters in priority groups, and this one is placed in the views group.
		/// </summary>
		public ChangePriority GetChangePriority()
		{
			return ChangePriority.Views;
		}

		public string GetUpdaterName()
		{
			return nameof(IsogypsumsByFloorCreationUpdater);
		}

		public string GetAdditionalInformation()
		{
			return "The updater is responsible for correction of isogypsums elevation text, its position and behaviour.";
		}

		/// <summary>
		/// Execute is reached only for curve elements that carry an entity of the schema identified
		/// by AppResources.et(); other curves never trigger it.
		/// </summary>
		public ElementFilter GetFilter()
		{
			return new LogicalAndFilter(
				new ElementClassFilter(typeof(CurveElement)),
				new ExtensibleStorageFilter(new Guid(AppResources.et())));
		}

		/// <summary>
		/// Edits to an existing curve do not trigger Execute; only its addition or deletion does.
		/// </summary>
		public ChangeType GetChangeType()
		{
			return ChangeType.ConcatenateChangeTypes(Element.GetChangeTypeElementAddition(), Element.GetChangeTypeElementDeletion());
		}

		/// <summary>
		/// Has the DocumentSynchronizingWithCentral handler signature; the flag keeps Execute from
		/// doing anything until SynchronisationFinished clears it.
		/// </summary>
		public void SynchronisationStarted(object sender, DocumentSynchronizingWithCentralEventArgs e)
		{
			this.isSynchronisation = true;
		}

		public void SynchronisationFinished(object sender, DocumentSynchronizedWithCentralEventArgs e)
		{
			this.isSynchronisation = false;
		}

		/// <summary>
		/// Keeps only text notes from the elevation-note filter whose stored isogypsum identity
		/// belongs to an isogypsum currently in the model, so notes of missing isogypsums are left
		/// alone. ToList fixes the result before Execute deletes the notes.
		/// </summary>
		private IEnumerable<TextNote> GetIsogypsumElevationTextNotes(Document document)
		{
			var isogypsumsIdentitySet = this.GetIsogypsumIdentitySet(document);
			FilteredElementCollector filteredElementCollector = new FilteredElementCollector(document);
			ElementFilter elementFilter = this.modelQueryFactory.CreateIsogypsumElevationTextNotesFilter();
			IEnumerable<TextNote> textNoteCollection = filteredElementCollector.WherePasses(elementFilter).Where(e => isogypsumsIdentitySet.Contains(this.elevationTextNoteStorage.GetIsogypsumIdentity(e))).Cast<TextNote>().ToList();
			return textNoteCollection;
		}

		/// <summary>
		/// The list is built eagerly, so callers get a snapshot that later deletions in the same
		/// Execute call do not change.
		/// </summary>
		private IEnumerable<DataStorage> GetCrossLineDataStorages(Document document)
		{
			FilteredElementCollector collector = new FilteredElementCollector(document);
			ElementFilter elementFilter = this.modelQueryFactory.CreateCrossLineDataStoragesFilter();
			IEnumerable<DataStorage> dataStoragesCollection = collector.WherePasses(elementFilter).Cast<DataStorage>().ToList();
			return dataStoragesCollection;
		}

		/// <summary>
		/// Reads the identity GUID of every element that passes the isogypsum-with-note filter, and
		/// duplicate identities collapse into one set entry.
		/// </summary>
		private ISet<Guid> GetIsogypsumIdentitySet(Document document)
		{
			FilteredElementCollector filteredElementCollector = new FilteredElementCollector(document);
			ElementFilter elementFilter = this.modelQueryFactory.CreateIsogypsumWithTextNoteIdentityFilter();
			var isogypsumIdList = filteredElementCollector.WherePasses(elementFilter).Select(this.elevationTextNoteStorage.GetIsogypsumIdentity);
			ISet<Guid> isogypsumIdSet = new HashSet<Guid>(isogypsumIdList);
			return isogypsumIdSet;
		}

		/// <summary>
		/// Returns the elevation line id stored on the curve, or InvalidElementId when the schema
		/// is not registered or the curve has no valid entity for it.
		/// </summary>
		private static ElementId GetIdOfElevationLineLink(ModelCurve modelCurve)
		{
			var planarCrossLineDataStorageSchema = Schema.Lookup(new Guid(GuidStorage.ElevationLineLinkSchemaGuid));
			if (planarCrossLineDataStorageSchema is null)
			{
				return ElementId.InvalidElementId;
			}

			Entity entity = modelCurve.GetEntity(planarCrossLineDataStorageSchema);
			if (entity == null || !entity.IsValid() || entity.Schema == null)
			{
				return ElementId.InvalidElementId;
			}

			return entity.Get<ElementId>(ElevationLineLinkEntity.ElevationLineIdPropertyName);
		}
	}
}
