/*
 * Keeps elevation text notes in step with the model curves they label, running as a Revit dynamic
 * updater. When curves are added or modified, each linked note's text is rewritten to the curve's
 * sketch-plane height minus the note's base value, and the note is moved vertically to that
 * height. A curve whose identity is already held by an untouched curve gets a fresh identity
 * instead. After deletions, elevation notes whose stored Guid matches no remaining curve are
 * deleted. A flag set by the synchronise-with-central event handlers pauses all of this during
 * synchronisation.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.ExtensibleStorage;
using ML.Common;
using ML.Entities;
using ML.Entities.IsogypsumNotes;
using ML.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using Element = Autodesk.Revit.DB.Element;

namespace ML.Entities.Updaters
{
    public class ModelCurvesUpdater : IElementUpdater
    {
        private readonly IIsogypsumElevationTextNoteStorage _elevationTextNoteStorage;
        private readonly IModelQueryFactory _modelQueryFactory;
        private readonly UpdaterId _updaterId;
        private bool _synchronisationProcess;

        public ModelCurvesUpdater(AddInId addInId, IIsogypsumElevationTextNoteStorage elevationTextNoteStorage, IModelQueryFactory modelQueryFactory)
        {
            _elevationTextNoteStorage = elevationTextNoteStorage;
            _modelQueryFactory = modelQueryFactory;
            _updaterId = new UpdaterId(addInId, new Guid("bd1de81c-ccb2-4885-9c54-d3df33a12b63"));
            _synchronisationProcess = false;
        }

        public void Execute(UpdaterData data)
        {
            // The flag stays true between the SynchronizingWithCentral and SynchronizedWithCentral
            // events, because RevitUpdaterRegistrator wires those events to the two handlers
            // below.
            if (_synchronisationProcess)
                return;
            Data.Mode = Mode.Updater;
            var document = data.GetDocument();
            if (data.GetModifiedElementIds().Any() || data.GetAddedElementIds().Any() == true)
            {
                // The union lists an id only once even if it was reported as both added and
                // modified.
                var chains = data.GetModifiedElementIds().Union(data.GetAddedElementIds())
                    .Select(document.GetElement)
                    .Cast<ModelCurve>();

                // Maps each isogypsum identity to every elevation text note carrying it, so each
                // chain finds all its notes with a single lookup.
                var labels = queryTextNotes(document)
                    .Cast<TextNote>()
                    .GroupBy(_elevationTextNoteStorage.GetTextNoteIsogypsumIdentity)
                    .ToDictionary(g => g.Key, g => g.ToList());

                // Identities of curves that pass the trigger filter but were neither added nor
                // modified in this transaction.
                var identities = queryTextNotes(data);
                foreach (var chain in chains)
                {
                    var i = _elevationTextNoteStorage.GetIsogypsumIdentity(chain);
                    if (identities.Contains(i))
                    {
                        _elevationTextNoteStorage.UpdateIdentity(chain); // Так происходит при отмене копирования или вставки цепочки. В обоих случаях необходимо изменить идентификационный номер, 
                        continue;                                        // так как цепочка фактически копируется и должны быть две независимых отметки.
                    }
                    // Chains with no labelled notes are left alone.
                    if (labels.TryGetValue(i, out var notes))
                        updateTextNotesPositions(chain, notes);
                }
            }
            if (data.GetDeletedElementIds().Any() == true)
            {
                // Curves still carrying a text-note identity after the deletion.
                var labels = new FilteredElementCollector(document).WherePasses(_modelQueryFactory.CreateIsogypsumWithTextNoteIdentityFilter()).ToList();
                // A note is removed only when its stored Guid matches none of those curves.
                var toDelete = queryTextNotes(document).Where(r => updaterDataEntityValue(r, labels)).Select(r => r.Id).ToList();
                // Skips the Delete call when no note is orphaned.
                if (toDelete.Any())
                    document.Delete(toDelete);
            }
        }

        //r - элементы высотной отметки.
        private bool updaterDataEntityValue(Element r, List<Element> labels)
        {
            // Reads the "Guid" field of the note's entity in the schema found under
            // ReferencedHelper.TextNoteCompareGuid. Returns true only when that entity exists and
            // no curve in labels has that identity.
            var localSchema = Schema.Lookup(new Guid(ReferencedHelper.TextNoteCompareGuid));
            var entity = r.GetEntity(localSchema);
            // A note without an entity for this schema has a null entity schema, so such notes are
            // never deleted.
            if (entity.Schema == null) return false;
            var _GuuidKey = entity.Get<Guid>("Guid");
            return !labels.Any(sel => _elevationTextNoteStorage.GetIsogypsumIdentity(sel) == _GuuidKey);
        }

        public UpdaterId GetUpdaterId() { return _updaterId; }
        public ChangePriority GetChangePriority() { return ChangePriority.MEPCoordination; }
        public string GetUpdaterName() { return ReferencedHelper.UpdaterApiName; }
        public string GetAdditionalInformation() { return LoadTexst.Instance.GetLangValue("Данный элемент подключен к надписям высотных отметок и когда пользователь меняет путь, то изменения автоматически перетаскиваются в надписи."); }

        /// <summary>
        /// The same identity filter used to find surviving curves after a deletion also decides
        /// which elements trigger this updater.
        /// </summary>
        public ElementFilter GetFilter()
        {
            return _modelQueryFactory.CreateIsogypsumWithTextNoteIdentityFilter();
        }

        public ChangeType GetChangeType()
        {
            // Combines any change, addition and deletion, so Execute receives ids in all three
            // lists.
            return ChangeType.ConcatenateChangeTypes(
                ChangeType.ConcatenateChangeTypes(Element.GetChangeTypeAny(), Element.GetChangeTypeElementAddition()),
                Element.GetChangeTypeElementDeletion());
        }

        public void SynchronisationStarted(object sender, DocumentSynchronizingWithCentralEventArgs e)
        {
            _synchronisationProcess = true;
        }

        public void SynchronisationFinished(object sender, DocumentSynchronizedWithCentralEventArgs e)
        {
            _synchronisationProcess = false;
        }
        /// <summary>
        /// Every element in the document that passes the elevation text note filter. The result is
        /// evaluated lazily by each caller.
        /// </summary>
        private IEnumerable<Element> queryTextNotes(Document document)
        {
            var collector = new FilteredElementCollector(document);
            var queryFilter = _modelQueryFactory.CreateIsogypsumElevationTextNotesFilter();
            IEnumerable<Element> result = collector.WherePasses(queryFilter);
            return result;
        }

        private void updateTextNotesPositions(ModelCurve chain, IEnumerable<TextNote> notes)
        {
            foreach (var note in notes)
            {
                updateTextNotePosition(chain, note);
            }
        }

        private void updateTextNotePosition(ModelCurve chain, TextNote note)
        {
            // Worked example: with the sketch-plane origin at Z = 10 and a base value of 2.5, the
            // note reads 7.5 formatted in the document's length units. A note at Z = 4 is then
            // moved up by 6.
            var chainElevation = chain.SketchPlane.GetPlane().Origin.Z;
            var doc = chain.Document;
            var base_value = RevitIsogypsumElevationTextNoteStorage.GetElevationBaseValueFromTextNote(note);
            var desired_elevation = chain.SketchPlane.GetPlane().Origin.Z - base_value;
            var value = UnitFormatUtils.Format(doc.GetUnits(), SpecTypeId.Length, desired_elevation, false);
            note.Text = value;
            _elevationTextNoteStorage.SetData(note, chain);

            // The note is moved only when its text, after trimming, equals the formatted value
            // that was just assigned.
            if (note.Text.Trim() != value)
                return;
            var moveVector = (chainElevation - note.Coord.Z) * XYZ.BasisZ;
            ElementTransformUtils.MoveElement(doc, note.Id, moveVector);
        }
        /// <summary>
        /// This overload returns identities rather than notes. It is called only inside the branch
        /// where at least one id was added or modified, so the exclusion list is never empty there.
        /// </summary>
        private ISet<Guid> queryTextNotes(UpdaterData data)
        {
            var doc = data.GetDocument();
            var collector = new FilteredElementCollector(doc);
            var filter = new LogicalAndFilter(GetFilter(),
                new ExclusionFilter(data.GetAddedElementIds().Union(data.GetModifiedElementIds()).ToList()));
            var result = new HashSet<Guid>(collector.WherePasses(filter).Select(_elevationTextNoteStorage.GetIsogypsumIdentity));
            return result;
        }
    }
}
