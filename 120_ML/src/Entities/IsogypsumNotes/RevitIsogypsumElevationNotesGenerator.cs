/*
 * Creates the text note that labels an isogypsum with its height. CreateIsogypsumElevationNote
 * projects the picked point onto the curve and formats the point's height above a ribbon level in
 * the document's length units. It places a centred note at the point, turns it along the curve,
 * records the note-curve link through the storage service and warns when the view hides the note.
 * It creates elements, so it needs an open transaction.
 */
using Autodesk.Revit.DB;
using ML.Entities.Ribbon;
using IXROREL.NewPickObjectAndOptionsBar.StorageUtils;

namespace ML.Entities.IsogypsumNotes
{
    public class RevitIsogypsumElevationNotesGenerator : IIsogypsumElevationNotesGenerator {
        private readonly IIsogypsumElevationTextNotesCollector _isogypsumElevationTextNotesCollector;
        private readonly IIsogypsumElevationTextNoteGenerator _isogypsumElevationTextNoteGenerator;
        private readonly IIsogypsumElevationTextNoteStorage _elevationTextNoteStorage;
        
        public RevitIsogypsumElevationNotesGenerator(IIsogypsumElevationTextNotesCollector isogypsumElevationTextNotesCollector,
            IIsogypsumElevationTextNoteGenerator isogypsumElevationTextNoteGenerator,
            IIsogypsumElevationTextNoteStorage elevationTextNoteStorage
            )
        {
            _isogypsumElevationTextNotesCollector = isogypsumElevationTextNotesCollector;
            _isogypsumElevationTextNoteGenerator = isogypsumElevationTextNoteGenerator;
            _elevationTextNoteStorage = elevationTextNoteStorage;
        }
        
        public TextNote CreateIsogypsumElevationNote(ModelCurve isogypsum, XYZ point, View view) {
            var doc = isogypsum.Document;
            var curve = isogypsum.GeometryCurve;
            // Only the projection's parameter is used, to read the curve's tangent there; the note
            // sits at the given point, not at the projected one.
            var intersectionResult = curve.Project(point);
            var (finishFloorElevation, startFloorName) = RevitModelLinesRibbon.GetLevelElevationNewForCheck(doc);
            // Example: point Z = 15 and level elevation 5 give 10 feet, shown in the document's
            // length units.
            var elevation = point.Z - finishFloorElevation;
            var keepReadable = MLNewOptionBarStorage.GetMLOptionsBarKeepReadable(doc);
            var direction = curve.ComputeDerivatives(intersectionResult.Parameter, false).BasisX.Normalize();
            var textNoteOptions = new TextNoteOptions()
            {
                HorizontalAlignment = HorizontalTextAlignment.Center,
                VerticalAlignment = VerticalTextAlignment.Middle,
                KeepRotatedTextReadable = keepReadable,
                TypeId = _isogypsumElevationTextNotesCollector.FindTextNoteType(doc)
            };

            if (textNoteOptions.TypeId == ElementId.InvalidElementId)
                textNoteOptions.TypeId = _isogypsumElevationTextNoteGenerator.CreateTextNoteType(doc);

            var elevationString = UnitFormatUtils.Format(doc.GetUnits(), SpecTypeId.Length, elevation, false);
            TextNote textNote;
            
            textNote = TextNote.Create(doc, view.Id, point, elevationString, textNoteOptions);
            // Regenerates so the new note's BaseDirection is current before the rotation angle is
            // measured from it.
            doc.Regenerate();
            // Turns the note about a vertical axis through the point by the counterclockwise angle
            // from its base direction to the tangent. For example, a base along X and a tangent
            // along Y give a quarter turn.
            ElementTransformUtils.RotateElement(
                doc,
                textNote.Id,
                Line.CreateUnbound(
                    point,
                    XYZ.BasisZ
                ),
                textNote.BaseDirection.AngleOnPlaneTo(
                    direction,
                    XYZ.BasisZ)
            );
            _elevationTextNoteStorage.SetData(textNote, isogypsum, startFloorName);

            // A warning is posted rather than failing, so the note still exists when annotations,
            // the text note category or the note itself are not visible.
            if (view.AreAnnotationCategoriesHidden
                || view.GetCategoryHidden(new ElementId(BuiltInCategory.OST_TextNotes))
                || IsTextNoteHiddenByCategory(view, textNote.Id))
            {

                var failureMessage = new FailureMessage(BuiltInFailures.EditingFailures.AllInvisibleInViewWarn);
                failureMessage.SetFailingElement(textNote.Id);
                doc.PostFailure(failureMessage);
            }

            doc.Regenerate();

            return textNote;
        }

        /// <summary>
        /// A collector scoped to the view returns only elements visible there, so if filtering by
        /// category and this id finds nothing, the note counts as hidden.
        /// </summary>
        private static bool IsTextNoteHiddenByCategory(View view, ElementId textNoteId)
        {
            var logicalAnd = new LogicalAndFilter(
                new ElementCategoryFilter(BuiltInCategory.OST_TextNotes),
                new ElementParameterFilter(ParameterFilterRuleFactory.CreateEqualsRule(new ElementId(BuiltInParameter.ID_PARAM), textNoteId))
            );

            var isHidden = new FilteredElementCollector(view.Document, view.Id)
                .WherePasses(logicalAnd)
                .FirstElementId() == ElementId.InvalidElementId;
            
            return isHidden;
        }
    }
}
