/*
 * Places one text note showing a model-curve point's height above a level. The point is projected
 * onto the curve to get the tangent there, and the height is point Z minus the level elevation
 * from the ribbon, formatted in document length units. The note is created at the original point,
 * rotated about a vertical axis to follow the tangent and recorded through the storage service
 * with the curve and level name. When the view would not show it, a warning is posted.
 */
using Autodesk.Revit.DB;
using ML.Entities.Ribbon;
using ML.NewPickObjectAndOptionsBar.StorageUtils;

namespace ML.Entities.IsogypsumNotes;

/// <summary>
/// Создание отметок вдоль изогипсы.
/// </summary>
public class RevitIsogypsumElevationNotesGenerator : IIsogypsumElevationNotesGenerator
{
    /// <summary>
    /// Сборщик текстовых примечаний используемых при создании отметок высотной оси вдоль изогипсы.
    /// </summary>
    private readonly IIsogypsumElevationTextNotesCollector _isogypsumElevationTextNotesCollector;

    /// <summary>
    /// Создатель текстовых примечаний изогипсы.
    /// </summary>
    private readonly IIsogypsumElevationTextNoteGenerator _isogypsumElevationTextNoteGenerator;

    /// <summary>
    /// Хранилище текстовых примечаний.
    /// </summary>
    private readonly IIsogypsumElevationTextNoteStorage _elevationTextNoteStorage;

    /// <summary>
    /// Создание нового экземпляра класса <see cref="RevitIsogypsumElevationNotesGenerator"/>.
    /// </summary>
    public RevitIsogypsumElevationNotesGenerator(
        IIsogypsumElevationTextNotesCollector isogypsumElevationTextNotesCollector,
        IIsogypsumElevationTextNoteGenerator isogypsumElevationTextNoteGenerator,
        IIsogypsumElevationTextNoteStorage elevationTextNoteStorage)
    {
        _isogypsumElevationTextNotesCollector = isogypsumElevationTextNotesCollector;
        _isogypsumElevationTextNoteGenerator = isogypsumElevationTextNoteGenerator;
        _elevationTextNoteStorage = elevationTextNoteStorage;
    }

    /// <inheritdoc/>
    public TextNote CreateIsogypsumElevationNote(ModelCurve isogypsum, XYZ point, View view)
    {
        var doc = isogypsum.Document;
        var isogypsumCurve = isogypsum.GeometryCurve;

        // Only the projection's parameter is used, for the direction; the note itself sits at the
        // unprojected point.
        var projectOnIsogypsum = isogypsumCurve.Project(point);

        var (itemRelativeAbsoluteElevation, levelName) =
            RevitModelLinesRibbon.GetLevelElevationNewForCheck(doc);

        // Example: a point at Z 12.5 ft over a level at 10 ft gives 2.5 ft, formatted below in the
        // document's units.
        var itemElevation = point.Z - itemRelativeAbsoluteElevation;

        var readable = MLNewOptionBarStorage.GetMLOptionsBarKeepReadable(doc);

        // BasisX of the derivatives is the first derivative, the tangent; normalized=false means
        // the raw parameter from Project is passed as is.
        var directionAtTarget = isogypsumCurve.ComputeDerivatives(projectOnIsogypsum.Parameter, false)
            .BasisX.Normalize();

        var options = new TextNoteOptions
        {
            HorizontalAlignment = HorizontalTextAlignment.Center,
            VerticalAlignment = VerticalTextAlignment.Middle,
            KeepRotatedTextReadable = readable,
            TypeId = _isogypsumElevationTextNotesCollector.FindTextNoteType(doc)
        };
        // When the collector finds no type, a new one is created and used.
        if (options.TypeId == ElementId.InvalidElementId)
        {
            options.TypeId = _isogypsumElevationTextNoteGenerator.CreateTextNoteType(doc);
        }

        var par = doc.GetUnits();
        var notationValue = UnitFormatUtils.Format(par, SpecTypeId.Length, itemElevation, false);


        var textNote = TextNote.Create(doc, view.Id, point, notationValue, options);

        // Regenerates so the new note's BaseDirection is current before the rotation angle is
        // computed from it.
        doc.Regenerate();

        // AngleOnPlaneTo gives the signed angle around Z from the note's base direction to the
        // tangent, so the rotation lines the text up with the curve.
        ElementTransformUtils.RotateElement(doc, textNote.Id,
            Line.CreateUnbound(point, XYZ.BasisZ),
            textNote.BaseDirection.AngleOnPlaneTo(directionAtTarget, XYZ.BasisZ));

        _elevationTextNoteStorage.SetData(textNote, isogypsum, levelName);

        // Any of the three conditions posts an all-invisible warning on the note; the note is
        // still created and returned.
        bool categoryYesNot = view.AreAnnotationCategoriesHidden
                              || view.GetCategoryHidden(new ElementId (BuiltInCategory.OST_TextNotes))
            || AreOtherTagsByHostInView(view, textNote.Id);

        if (categoryYesNot)
        {
            var failureMessage =
                new FailureMessage(
                    BuiltInFailures.EditingFailures.AllInvisibleInViewWarn);

            failureMessage.SetFailingElement(textNote.Id);
            doc.PostFailure(failureMessage);
        }
                
        doc.Regenerate();


        return textNote;
    }

    private static bool AreOtherTagsByHostInView(View viewElement, ElementId hostId)
    {
        // Returns true when the view-scoped collector finds no text note whose element id equals
        // hostId; the new note is the only element that can match.
        var cate = new FilteredElementCollector(viewElement.Document, viewElement.Id);
        var filterCate = new LogicalAndFilter(new ElementCategoryFilter(BuiltInCategory.OST_TextNotes),
            new ElementParameterFilter(ParameterFilterRuleFactory
                .CreateEqualsRule(new ElementId(BuiltInParameter.ID_PARAM), hostId)));

        var result = cate.WherePasses(filterCate).FirstElementId() == ElementId.InvalidElementId;
        return result;
    }
}
