/*
 * Keeps cross-line floor annotations in step with the model from inside Revit's dynamic update
 * mechanism. When a curve element carrying the cross-line schema is added or deleted, Execute
 * first prunes cross-line data storages whose view is gone or whose floors no longer cross the
 * line. It then deletes the elevation text notes whose isogypsum identity matches nothing, and
 * rebuilds crossline text notes for each stored cross line that still has a view. Crossings are
 * found by lifting the stored line to a view-dependent elevation and passing it to CrossSearchBL.
 * The cut direction comes from a separate direction storage linked by cross-line id. A flag set by
 * the central synchronisation events suspends all of this while the document syncs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Events;
using ML.Entities;
using ML.Entities.CrossLine;
using ML.Entities.IsogypsumNotes;
using ML.NewPickObjectAndOptionsBar.Main;
using ML.NewPickObjectAndOptionsBar.DrawLineInReferencePlan;

namespace ML.Entities.Updaters
{
    /// <summary>
    /// Implements IElementUpdater, so Revit calls Execute inside the transaction that made the
    /// triggering change, and the deletions and edits made here become part of that same change.
    /// </summary>
    public class IsogypsumsByFloorCreationUpdater : IElementUpdater
    {
        private readonly IIsogypsumElevationTextNoteStorage _elevationTextNoteStorage;
        private readonly IModelQueryFactory _modelQueryFactory;
        private readonly IIsogypsumsCrosslineTextNotesBuilder _crosslineTextNotesBuilder;
        private readonly ICrossLineIntersectionCollector _crossLineIntersectionCollector;

        private readonly UpdaterId _updaterId;
        /// <summary>
        /// Set between the synchronising and synchronised events; while it is true, Execute returns
        /// at once, so changes arriving during a sync with central cause no pruning or rebuilding.
        /// </summary>
        private bool _isSynchronisation;

        public IsogypsumsByFloorCreationUpdater(AddInId addInId, 
            IIsogypsumElevationTextNoteStorage elevationTextNoteStorage, IModelQueryFactory modelQueryFactory,
            IIsogypsumsCrosslineTextNotesBuilder crosslineTextNotesBuilder, ICrossLineIntersectionCollector crossLineIntersectionCollector)
        {
            _elevationTextNoteStorage = elevationTextNoteStorage;
            _modelQueryFactory = modelQueryFactory;
            _crosslineTextNotesBuilder = crosslineTextNotesBuilder;
            _crossLineIntersectionCollector = crossLineIntersectionCollector;

            // Together with the add-in id, this GUID forms the identity that GetUpdaterId returns
            // to Revit.
            _updaterId = new UpdaterId(addInId, new Guid(UpdateStorageDataIds.IsogypsumsByFloorCreationUpdaterId));
            _isSynchronisation = false;
        }
        
        public void Execute(UpdaterData data)
        {
            if (_isSynchronisation)
                return;

            var doc = data.GetDocument();
            var addedElementIds = new HashSet<ElementId>(data.GetAddedElementIds());
            // Any added element switches the shared mode to Revit; a change made only of deletions
            // sets ML mode.
            Common.Data.Mode = addedElementIds.Any() ? Common.Mode.Revit : Common.Mode.ML;

            var deletedElementIds = data.GetDeletedElementIds().ToList();
            // Pruning runs only when something was deleted, and it runs before the rebuild, so the
            // loop below reads the already trimmed floor lists.
            if (deletedElementIds.Any())
            {
                DeleteDataStoragesInvalidView(doc);
            }
            
            var textNotes = GetAllIsogypsumsElevationTextNote(doc);
            var textNoteElementIds = textNotes.Select(n => n.Id).ToList();
            if (textNoteElementIds.Any())
            {
                // Regenerate follows the deletion so the document reflects the removal before new
                // crossings are searched and notes are created.
                doc.Delete(textNoteElementIds);
                doc.Regenerate();
            }

            var schemaGuid = new Guid(UpdateStorageDataIds.CrossLineDataStorageGuid);
            var schema = Schema.Lookup(schemaGuid);
            var dataStoragesLines = GetCrossLinesDataStorage(doc).ToList();
            var elementIds = new List<ElementId>();
            foreach (var proceedLine in dataStoragesLines)
            {
                var entity = proceedLine.GetEntity(schema);
                // A storage with no entity of this schema yields an entity whose Schema is null,
                // and it is skipped.
                if (entity.Schema == null)
                    continue;

                var view = doc.GetElement(entity.Get<ElementId>(UpdateStorageDataIds.CrossLineViewEntityFieldName)) as View;

                // Null ids are dropped so the floor filter below only matches real floors.
                var floorIds = new HashSet<ElementId>(entity.Get<IList<ElementId>>(UpdateStorageDataIds.FloorsEntityFieldName).Where(f => f != null));

                var cutPlaneDirection = GetCutPlaneDirection(doc, proceedLine.Id);

                // With no linked direction storage, the cut direction defaults to straight down
                // (-Z).
                if(cutPlaneDirection == null)
                {
                    cutPlaneDirection = XYZ.BasisZ.Negate();
                }

                if (view != null)
                {
                    // Points are read in feet, Revit's internal length unit.
                    var lineStart = entity.Get<XYZ>(UpdateStorageDataIds.LineStartPointEntityFieldName, UnitTypeId.Feet);
                    var lineEnd = entity.Get<XYZ>(UpdateStorageDataIds.LineEndPointEntityFieldName, UnitTypeId.Feet);
                    var line = Line.CreateBound(lineStart, lineEnd);

                    IReadOnlyCollection<CrossLineIntersection> intersections = null;
                    // The stored line is flattened to one height: the value GetMaxElevationOnView
                    // returns in a 3D view, or the elevation from the view range in a plan. For
                    // example, (0,0,5)-(10,0,5) with a result of 30 becomes (0,0,30)-(10,0,30).
                    // Any other view type leaves intersections null, so nothing is drawn.
                    if (view is View3D view3d)
                    {
                        var maxElevation = ML.NewPickObjectAndOptionsBar.DrawLineInReferencePlan.View3DSketchPlaneFactory.GetMaxElevationOnView(doc, view3d);

                        var lineForComparison = Line.CreateBound(new XYZ(lineStart.X, lineStart.Y, maxElevation),
                                                                 new XYZ(lineEnd.X, lineEnd.Y, maxElevation));
                        // The direction is passed by ref, so the search can replace it, and the
                        // value it leaves is the one the note builder receives.
                        intersections = CrossSearchBL.GetCurvesByCrossing(doc, lineForComparison, ref cutPlaneDirection);
                    }
                    else if (view is ViewPlan viewPlan)
                    {
                        var planElevationFromRange = ML.NewPickObjectAndOptionsBar.DrawLineInReferencePlan.ViewPlanSketchPlaneFactory.GetElevationFromRange(doc, viewPlan);

                        var lineForComparison = Line.CreateBound(new XYZ(lineStart.X, lineStart.Y, planElevationFromRange),
                                                                 new XYZ(lineEnd.X, lineEnd.Y, planElevationFromRange));
                        intersections = CrossSearchBL.GetCurvesByCrossing(doc, lineForComparison, ref cutPlaneDirection);
                    }
                    if (intersections != null)
                    {
                        // Only floor crossings whose floor is in this storage's own list get
                        // notes; crossings of other floors on the same line are ignored.
                        var intersectionsForDraw = intersections.Where(x => x.IsFloor()).Where(i => floorIds.Contains(i.FloorId)).ToList();
                        if (intersectionsForDraw != null)
                        {
                            if (intersectionsForDraw.Any())
                            {
                                // Notes are placed against the original stored line, not the
                                // lifted copy used for the search.
                                _crosslineTextNotesBuilder.CreateIsogypsumCrosslineTextNotes(view, line,
                                    intersectionsForDraw,
                                    cutPlaneDirection, false);
                            }
                        }
                    }
                }

            }
            if (elementIds.Any())
            {
                doc.Delete(elementIds);
            }
        }

        /// <summary>
        /// Scans every additional cross-line storage for an entity whose cross-line id equals id,
        /// comparing the two ids by their string form. It returns the direction, in feet, of the
        /// first match, or null when nothing matches; callers turn null into -Z. Each call collects
        /// all direction storages again.
        /// </summary>
        private XYZ GetCutPlaneDirection(Document doc, ElementId id)
        {
            XYZ direction = null;
            var schemaGuid = new Guid(UpdateStorageDataIds.DirectionDataStorageGuid);
            var schema = Schema.Lookup(schemaGuid);
            var dataStorages = new FilteredElementCollector(doc)
                .WherePasses(_modelQueryFactory.CreateAdditionalCrossLineDataStoragesFilter())
                .Cast<DataStorage>()
                .ToList();
            foreach (var ds in dataStorages)
            {
                var entity = ds.GetEntity(schema);
                if (entity.Schema == null)
                    continue;
                var proceedLineId = entity.Get<ElementId>(UpdateStorageDataIds.CrossLineIdEntityFieldName);
                if (proceedLineId.ToString() == id.ToString())
                {
                    var dir = entity.Get<XYZ>(UpdateStorageDataIds.DirectionEntityFieldName, UnitTypeId.Feet);
                    direction = dir;
                    break;
                }
            }
            return direction;
        }

        /// <summary>
        /// Deletes cross-line storages that can no longer be drawn and trims the rest. A storage
        /// goes when its view is missing, its floor list is empty, or none of its floors is still
        /// crossed by the line; otherwise its floor list is rewritten to hold only the floors still
        /// crossed. For example, floors {A, B} with only A still crossed leaves [A] stored.
        /// </summary>
        private void DeleteDataStoragesInvalidView(Document doc)
        {
            var schemaGuid = new Guid(UpdateStorageDataIds.CrossLineDataStorageGuid);
            var schema = Schema.Lookup(schemaGuid);
            var dataStoragesLines = GetCrossLinesDataStorage(doc).ToList();
            var elementIds = new List<ElementId>();
            foreach (var proceedLine in dataStoragesLines)
            {
                var elementIdsfloor = new List<ElementId>();
                // The direction is looked up before the schema check, with the same -Z default as
                // in Execute.
                var cutPlaneDirection = GetCutPlaneDirection(doc, proceedLine.Id);
                if (cutPlaneDirection == null)
                {
                    cutPlaneDirection = XYZ.BasisZ.Negate();
                }
                var entity = proceedLine.GetEntity(schema);
                if (entity.Schema == null)
                    continue;
                
                var view = doc.GetElement(entity.Get<ElementId>(UpdateStorageDataIds.CrossLineViewEntityFieldName)) as View;
                if (view == null)
                    elementIds.Add(proceedLine.Id);
                else
                {
                    var floorIds = new HashSet<ElementId>(entity.Get<IList<ElementId>>(UpdateStorageDataIds.FloorsEntityFieldName).Where(f => f != null));
                    if (!floorIds.Any())
                        elementIds.Add(proceedLine.Id);
                    else
                    {
                        // The crossing search is repeated for each floor, and each pass keeps only
                        // that one floor's crossings. Because the direction goes by ref, a value
                        // changed in one pass carries into the next.
                        foreach (var floorId in floorIds)
                        {
                            var lineStart = entity.Get<XYZ>(UpdateStorageDataIds.LineStartPointEntityFieldName, UnitTypeId.Feet);
                            var lineEnd = entity.Get<XYZ>(UpdateStorageDataIds.LineEndPointEntityFieldName, UnitTypeId.Feet);
                            var line = Line.CreateBound(lineStart, lineEnd);


                            IReadOnlyCollection<CrossLineIntersection> intersections = null;
                            if (view is View3D view3d)
                            {
                                var maxElevation = ML.NewPickObjectAndOptionsBar.DrawLineInReferencePlan.View3DSketchPlaneFactory.GetMaxElevationOnView(doc, view3d);

                                var lineForComparison = Line.CreateBound(new XYZ(lineStart.X, lineStart.Y, maxElevation),
                                                                         new XYZ(lineEnd.X, lineEnd.Y, maxElevation));
                                intersections = CrossSearchBL.GetCurvesByCrossing(doc, lineForComparison, ref cutPlaneDirection);
                            }
                            else if (view is ViewPlan viewPlan)
                            {
                                var planElevationFromRange = ML.NewPickObjectAndOptionsBar.DrawLineInReferencePlan.ViewPlanSketchPlaneFactory.GetElevationFromRange(doc, viewPlan);

                                var lineForComparison = Line.CreateBound(new XYZ(lineStart.X, lineStart.Y, planElevationFromRange),
                                                                         new XYZ(lineEnd.X, lineEnd.Y, planElevationFromRange));
                                intersections = CrossSearchBL.GetCurvesByCrossing(doc, lineForComparison, ref cutPlaneDirection);
                            }
                            if (intersections != null)
                            {
                                var floorIntersections = intersections
                                    .Where(i => i.IsFloor() && i.FloorId == floorId).ToList();
                                if (floorIntersections != null)
                                {

                                    if (floorIntersections.Any())
                                    {
                                        elementIdsfloor.Add(floorId);
                                    }
                                }
                            }
                        }
                        if (!elementIdsfloor.Any())
                        {
                            elementIds.Add(proceedLine.Id);
                        }
                        else
                        {
                            // Set only changes the in-memory entity; SetEntity is what stores the
                            // trimmed list on the element.
                            entity.Set<IList<ElementId>>(UpdateStorageDataIds.FloorsEntityFieldName, elementIdsfloor);
                            proceedLine.SetEntity(entity);
                        }
                    }
                }
            }
            // Storages are collected during the scan and deleted in one call after every storage
            // has been checked.
            if (elementIds.Any())
            {
                doc.Delete(elementIds);
            }
        }

        public UpdaterId GetUpdaterId()
        {
            return _updaterId;
        }

        public ChangePriority GetChangePriority()
        {
            // Runs in the annotations group of updater priorities.
            return ChangePriority.Annotations;
        }

        public string GetUpdaterName()
        {
            return Resource1.updAddIsogypsumsByFloorNameEN;
        }

        public string GetAdditionalInformation()
        {
            return ML.Resource1.IsogypsumsByFloorCreationUpdaterDescriptionEN;
        }

        /// <summary>
        /// Triggers only for curve elements that carry an entity of the cross-line schema.
        /// </summary>
        public ElementFilter GetFilter()
        {
            return new LogicalAndFilter(new ElementClassFilter(typeof(CurveElement)),
                new ExtensibleStorageFilter(new Guid(UpdateStorageDataIds.CrossLineDataStorageGuid)));
        }

        public ChangeType GetChangeType()
        {
            // Only additions and deletions trigger Execute; edits to existing elements do not.
            return ChangeType.ConcatenateChangeTypes(Element.GetChangeTypeElementAddition(),
                                                     Element.GetChangeTypeElementDeletion());
        }

        /// <summary>
        /// Handler for the start of a sync with central; it suspends Execute until
        /// SynchronisationFinished clears the flag.
        /// </summary>
        public void SynchronisationStarted(object sender, DocumentSynchronizingWithCentralEventArgs e)
        {
            _isSynchronisation = true;
        }

        public void SynchronisationFinished(object sender, DocumentSynchronizedWithCentralEventArgs e)
        {
            _isSynchronisation = false;
        }

        /// <summary>
        /// Returns the elevation text notes whose isogypsum identity is not among the identities
        /// gathered from elements that pass the identity filter; Execute deletes these notes. The
        /// identity set is built once, so each note costs one hash lookup.
        /// </summary>
        private IEnumerable<TextNote> GetAllIsogypsumsElevationTextNote(Document doc)
        {
            var identities = GetAllIsogypsumTextNoteIdentities(doc);
            return new FilteredElementCollector(doc)
                .WherePasses(_modelQueryFactory.CreateIsogypsumElevationTextNotesFilter())
                .Where(t => !identities.Contains(_elevationTextNoteStorage.GetIsogypsumIdentity(t)))
                .Cast<TextNote>()
                .ToList();
        }

        /// <summary>
        /// The result is materialized into a list, so callers can delete storages without
        /// disturbing the collector.
        /// </summary>
        private IEnumerable<DataStorage> GetCrossLinesDataStorage(Document doc)
        {
            return new FilteredElementCollector(doc)
                .WherePasses(_modelQueryFactory.CreateCrossLineDataStoragesFilter())
                .Cast<DataStorage>()
                .ToList();
        }

        /// <summary>
        /// Gathered into a set so duplicate identities collapse and membership checks take constant
        /// time.
        /// </summary>
        private ISet<Guid> GetAllIsogypsumTextNoteIdentities(Document doc)
        {
            var identities = new FilteredElementCollector(doc)
                .WherePasses(_modelQueryFactory.CreateIsogypsumWithTextNoteIdentityFilter())
                .Select(_elevationTextNoteStorage.GetIsogypsumIdentity);
            return new HashSet<Guid>(identities);
        }
    }
}
