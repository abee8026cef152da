namespace ML.Entities.Updaters {
    using ML.Entities.IsogypsumNotes;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Events;
    using System;
    using System.Linq;

    /// <summary>
    /// Rewrites the elevation labels measured from the project base point or the survey point as the
    /// elevation minus the base elevation when that point moves.
    /// </summary>
    public class EnvModelLinesTxtPBPorSurveyPointElevationUpdater: IElementUpdater {
        private readonly IModelQueryFactory _modelQueryFactory;
        private readonly UpdaterId _updaterId;
        private readonly IIsogypsumElevationTextNoteStorage _elevationTextNoteStorage;
        private bool _synchronisationIsStarted;

        public EnvModelLinesTxtPBPorSurveyPointElevationUpdater(
                AddInId addInId,
                IIsogypsumElevationTextNoteStorage elevationTextNoteStorage,
                IModelQueryFactory modelQueryFactory) {
            _elevationTextNoteStorage = elevationTextNoteStorage;
            _modelQueryFactory = modelQueryFactory;
            _updaterId = new UpdaterId(addInId, new Guid("98450614-a786-4fea-af90-8c14c597bb41"));
            _synchronisationIsStarted = false;
        }

        public void Execute(UpdaterData data) {
            // Skipped during synchronisation with central, as the level updater is.
            if(_synchronisationIsStarted) return;

            var document = data.GetDocument();
            var notes = new FilteredElementCollector(document)
                .WherePasses(_modelQueryFactory.CreateIsogypsumElevationTextNotesFilter())
                .OfType<TextNote>()
                .Where(IsMeasuredFromBasePoint)
                .ToList();

            foreach(var note in notes) {
                var elevation = RevitIsogypsumElevationTextNoteStorage.GetElevation(note)
                    - RevitIsogypsumElevationTextNoteStorage.GetElevationBaseValueFromTextNote(note);
                note.Text = UnitFormatUtils.Format(document.GetUnits(), SpecTypeId.Length, elevation, false);
            }
        }

        private static bool IsMeasuredFromBasePoint(TextNote note) {
            var elevationBaseId = RevitIsogypsumElevationTextNoteStorage.GetElevationBaseIdFromTextNote(note);
            return elevationBaseId == OriginNames.ProjectBasePoint || elevationBaseId == OriginNames.SurveyPoint;
        }

        public string GetAdditionalInformation() {
            return "Updates isogypsum elevations measured from the project base point or the survey point.";
        }
        public ChangePriority GetChangePriority() {
            return ChangePriority.ViewPrivate;
        }
        public string GetUpdaterName() {
            return "EnvModelLinesTxtPBPorSurveyPointElevationUpdater updater";
        }
        public ElementFilter GetFilter() {
            return _modelQueryFactory.PBPorSurveyFilterForTextNoteUpdater();
        }
        public ChangeType GetChangeType() {
            return Element.GetChangeTypeAny();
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
