/*
 * Dynamic model updater that keeps isogypsum elevation text notes showing their height relative to
 * a base. It runs when the DIM_TEXT parameter changes on elements passing the factory's level
 * filter. Execute collects the modified env isogypsum text notes and groups all elevation text
 * notes by their elevation base id. Every note in a group containing a modified note has its text
 * rewritten as its elevation minus its base value. Execute does nothing while the synchronisation
 * flag, toggled by the two synchronisation handlers, is set.
 */
namespace ML.Entities.Updaters {
    using ML.Entities.IsogypsumNotes;
    using ML.Services;
    using ML.Utils.Extensions;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Events;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class EnvModelLinesTxtElevationBaseUpdater: IElementUpdater {
        private readonly IModelQueryFactory _modelQueryFactory;
        private readonly UpdaterId _updaterId;
        private readonly IIsogypsumElevationTextNoteStorage _elevationTextNoteStorage;
        private bool _synchronisationIsStarted;

        public EnvModelLinesTxtElevationBaseUpdater(
                AddInId addInId,
                IIsogypsumElevationTextNoteStorage elevationTextNoteStorage,
                IModelQueryFactory modelQueryFactory) {
            _elevationTextNoteStorage = elevationTextNoteStorage;
            _modelQueryFactory = modelQueryFactory;
            _updaterId = new UpdaterId(addInId, new Guid("1A3C21B9-283D-40A4-A0D0-F34FCC004F4A"));
            _synchronisationIsStarted = false;
        }

        public void Execute(UpdaterData data) {
            if(_synchronisationIsStarted) return;

            var document = data.GetDocument();
            var textNoteIds = data.GetModifiedElementIds()
                .Select(document.GetElement)
                .Where(element => element is TextNote)
                .Where(element => element.IsIsogypsumEnvTextNote())
                .Select(e => e.Id)
                .ToList();

            // Groups every elevation text note in the document, modified or not, by the elevation
            // base id read from the note.
            var modifiedHeightTextsGroupedById = GetAllAreodesEnvTextElevationBaseNotes(document)
                    .Cast<TextNote>()
                    .GroupBy(RevitIsogypsumElevationTextNoteStorage.GetElevationBaseIdFromTextNote)
                    .ToDictionary(g => g.Key, g => g.ToList());

            // A group is updated when any of its notes was among the modified ones.
            var groupedEnvIsogypsums = modifiedHeightTextsGroupedById.Where(g => g.Value.Any(t => textNoteIds.Contains(t.Id)));
            if(groupedEnvIsogypsums != null) {
                if(groupedEnvIsogypsums.Any()) {
                    foreach(var detailText in groupedEnvIsogypsums.SelectMany(g => g.Value)) {
                        UpdateEnvPhysicalTexts(detailText);
                    }
                }
            }
        }

        private void UpdateEnvPhysicalTexts(TextNote heightText) {
            var document = ((Element)heightText).Document;

            var ordinaryHeightbaseValue = RevitIsogypsumElevationTextNoteStorage.GetElevationBaseValueFromTextNote(heightText);
            var ordinaryHeightValue = RevitIsogypsumElevationTextNoteStorage.GetElevation(heightText);

            // The shown height is the difference from the base; for example, an elevation of 12.5
            // with a base of 10.0 gives 2.5.
            var ordinaryHeightResultText = ordinaryHeightValue - ordinaryHeightbaseValue;

            var units = document.GetUnits();
            // Format treats the value as a length in Revit internal units and renders it with the
            // document's length display format, not as UI text.
            var converted = UnitFormatUtils.Format(units, SpecTypeId.Length, ordinaryHeightResultText, false);

            heightText.Text = converted;
        }

        private IEnumerable<Element> GetAllAreodesEnvTextElevationBaseNotes(Document document) {
            var textNoteCollector = new FilteredElementCollector(document);
            var allAreodesTextElevationBases = textNoteCollector.WherePasses(_modelQueryFactory.CreateIsogypsumElevationTextNotesFilter());

            return allAreodesTextElevationBases;
        }


        public string GetAdditionalInformation() {
            return "Updates envIsogypsum isogypsums.";
        }
        public ChangePriority GetChangePriority() {
            return ChangePriority.ViewPrivate;
        }
        public string GetUpdaterName() {
            return "EnvModelLinesTxtElevationBaseUpdater updater";
        }
        public ElementFilter GetFilter() {
            return _modelQueryFactory.LevelFilterForTextNoteUpdater();
        }
        public ChangeType GetChangeType() {
            // Only a change to the DIM_TEXT parameter triggers this updater; other edits to the
            // filtered elements do not.
            return Element.GetChangeTypeParameter(new ElementId(BuiltInParameter.DIM_TEXT));
        }
        public UpdaterId GetUpdaterId() {
            return _updaterId;
        }
        public void SynchronisationStarted(object sender, DocumentSynchronizingWithCentralEventArgs e) {
            _synchronisationIsStarted = true;
        }
        public void SynchronisationFinished(object sender, DocumentSynchronizedWithCentralEventArgs e) {
            _synchronisationIsStarted = false;
        }
    }
}
