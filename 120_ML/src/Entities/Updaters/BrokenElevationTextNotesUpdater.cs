/*
 * Dynamic model updater that finds elevation text notes no longer matched by any isogypsum curve.
 * It runs on any change to curves that carry an identity or to elevation text notes. Each affected
 * note is checked against the curves sharing its isogypsum identity, and notes with no match are
 * reported in one posted error failure. That failure's default resolution deletes the notes.
 * Execute does nothing while the synchronisation flag, toggled by the two synchronisation
 * handlers, is set.
 */
namespace ML.Entities.Updaters {
    using ML.Entities.IsogypsumNotes;
    using ML.Services;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Events;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ML.Utils.Extensions;

    public class BrokenElevationTextNotesUpdater: IElementUpdater {
        private readonly IIsogypsumElevationTextNoteStorage _elevationTextNoteStorage;
        private readonly IModelQueryFactory _modelQueryFactory;

        private readonly UpdaterId _updaterId;
        /// <summary>
        /// Fixed GUID shared by the failure definition in the constructor and each failure message
        /// posted from Execute.
        /// </summary>
        private readonly FailureDefinitionId _failureDefinitionId = new FailureDefinitionId(new Guid("AFB669A7-203A-460E-BD12-C68980C4ECCB"));
        private bool _synchronisationIsStarted;

        public BrokenElevationTextNotesUpdater(
                AddInId addInId,
                IIsogypsumElevationTextNoteStorage elevationTextNoteStorage,
                IModelQueryFactory modelQueryFactory) {
            _elevationTextNoteStorage = elevationTextNoteStorage;
            _modelQueryFactory = modelQueryFactory;

            // Fixed GUID combined with the add-in id, so Revit identifies this updater the same
            // way every session.
            _updaterId = new UpdaterId(addInId, new Guid("8A6F5D3E-9250-4390-89B2-4C2E3DB591BC"));
            FailureDefinition failureDefinition = FailureDefinition.CreateFailureDefinition(_failureDefinitionId, FailureSeverity.Error, "Isogypsum text notes are broken.");
            failureDefinition.AddResolutionType(FailureResolutionType.DeleteElements, "TextNote should be deleted.", typeof(DeleteElements));
            // Unless the user picks otherwise, resolving the failure deletes the failing text
            // notes.
            failureDefinition.SetDefaultResolutionType(FailureResolutionType.DeleteElements);

            _synchronisationIsStarted = false;
        }

        public void Execute(UpdaterData data) {
            if(_synchronisationIsStarted) return;

            var document = data.GetDocument();
            var modifiedElementIds = new HashSet<ElementId>(data.GetModifiedElementIds());

            // Notes whose isogypsum identity matches a modified curve are added, so editing or
            // deleting a curve also rechecks its notes. The set keeps ids unique.
            foreach(var modifiedBrokenIsogypsum in GetIsogypsumIdsOfModifiedTextWithDeletedIsogypsum(data)) {
                modifiedElementIds.Add(modifiedBrokenIsogypsum);
            }

            // Groups every identity-carrying curve by isogypsum identity. For example, curves A1
            // and A2 with identity G form one group, and a note with identity G is then checked
            // against both.
            var allModelCurvesGroupedById = GetAllModelCurvesOfIsogypsums(document)
                .GroupBy(_elevationTextNoteStorage.GetIsogypsumIdentity)
                .ToDictionary(g => g.Key, g => g.ToList());

            // Only TextNote elements are checked. A note is broken when no curve has its identity,
            // or when BelongsToIsogypsum is false for every curve that does.
            var brokenNotes = modifiedElementIds
                .Select(document.GetElement)
                .OfType<TextNote>()
                .Where(textNote => !IsLineBelongingToOtherTextNoteIsogypsum(textNote, allModelCurvesGroupedById))
                .Select(textNote => textNote.Id)
                .ToList();


            if(brokenNotes.IsEmpty()) return;
            var failureMessage = new FailureMessage(_failureDefinitionId);
            // The resolution carries a DeleteElements action on exactly the broken notes, and the
            // same ids are marked as failing elements.
            failureMessage.AddResolution(FailureResolutionType.DeleteElements, DeleteElements.Create(document, brokenNotes));
            failureMessage.SetFailingElements(brokenNotes);

            // Because the definition has Error severity, the posted failure must be resolved
            // before the change goes through.
            document.PostFailure(failureMessage);
        }

        public UpdaterId GetUpdaterId() {
            return _updaterId;
        }

        public ChangePriority GetChangePriority() {
            return ChangePriority.ViewPrivate;
        }

        public string GetUpdaterName() {
            return "Broken Isogypsum TextNote updater";
        }

        public string GetAdditionalInformation() {
            return "Deletes TextNotes that belong to isogypsum, which are deleted.";
        }

        public ElementFilter GetFilter() {
            // Triggers on curves carrying a text-note identity or on elevation text notes,
            // matching the two kinds of element Execute reads.
            return new LogicalOrFilter(_modelQueryFactory.CreateIsogypsumWithTextNoteIdentityFilter(), _modelQueryFactory.CreateIsogypsumElevationTextNotesFilter());
        }

        public ChangeType GetChangeType() {
            // Any change, including deletion, to a filtered element triggers Execute.
            return Element.GetChangeTypeAny();
        }

        public void SynchronisationStarted(object sender, DocumentSynchronizingWithCentralEventArgs e) {
            _synchronisationIsStarted = true;
        }
        public void SynchronisationFinished(object sender, DocumentSynchronizedWithCentralEventArgs e) {
            _synchronisationIsStarted = false;
        }

        /// <summary>
        /// Collects all elevation notes whose isogypsum identity matches one of the modified
        /// curves; returns nothing when no curve was modified.
        /// </summary>
        private IEnumerable<ElementId> GetIsogypsumIdsOfModifiedTextWithDeletedIsogypsum(UpdaterData data) {
            var document = data.GetDocument();

            var modifiedIsogypsumIds = new HashSet<Guid>(
                data.GetModifiedElementIds()
                    .Select(document.GetElement)
                    .OfType<CurveElement>()
                    .Select(_elevationTextNoteStorage.GetIsogypsumIdentity)
                );
            if(modifiedIsogypsumIds.IsEmpty()) return Enumerable.Empty<ElementId>();

            // The chained query is lazy and is enumerated by the caller. Cast throws if the
            // elevation-note filter lets through an element that is not a TextNote.
            var modifiedTextWithNoIsogypsumIds = GetAllTextNotesOfIsogypsumElevations(document)
                .Cast<TextNote>()
                .Where(textNote => modifiedIsogypsumIds.Contains(_elevationTextNoteStorage.GetTextNoteIsogypsumIdentity(textNote)))
                .Select(t => t.Id);

            return modifiedTextWithNoIsogypsumIds;
        }
        private IEnumerable<Element> GetAllTextNotesOfIsogypsumElevations(Document document) {
            var textNoteCollector = new FilteredElementCollector(document);
            var allElevationTexts = textNoteCollector.WherePasses(_modelQueryFactory.CreateIsogypsumElevationTextNotesFilter());

            return allElevationTexts;
        }
        private IEnumerable<ModelCurve> GetAllModelCurvesOfIsogypsums(Document document) {
            var collector = new FilteredElementCollector(document);
            var allIsogypsums = collector.WherePasses(_modelQueryFactory.CreateIsogypsumWithTextNoteIdentityFilter())
                .OfType<ModelCurve>();

            return allIsogypsums;
        }
        private bool IsLineBelongingToOtherTextNoteIsogypsum(TextNote textNote, IDictionary<Guid, List<ModelCurve>> allIsogypsumsGroupedById) {
            // A note whose identity has no curves gets false here, which marks it broken in
            // Execute.
            if(!allIsogypsumsGroupedById.TryGetValue(_elevationTextNoteStorage.GetTextNoteIsogypsumIdentity(textNote), out var isogypsumsFromTextNote)) return false;

            var revitTextNote = new RevitTextNote(textNote);
            return isogypsumsFromTextNote.Any(isogypsum => _elevationTextNoteStorage.BelongsToIsogypsum(revitTextNote, new RevitModelCurve(isogypsum)));
        }
    }
}
