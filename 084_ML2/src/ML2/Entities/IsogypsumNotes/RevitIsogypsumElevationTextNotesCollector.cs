/*
 * Picks the TextNoteType for new elevation notes, using the type name from the tool options loaded
 * for the given document. When no name is set, or no type has that name, it falls back to the
 * document's default text note type.
 */
using Autodesk.Revit.DB;
using ML2.Services;

namespace ML2.Entities.IsogypsumNotes;

public class RevitIsogypsumElevationTextNotesCollector : IIsogypsumElevationTextNotesCollector
{
    private readonly IIsogypsumToolsOptionsStorage _optionsStorage;

    public RevitIsogypsumElevationTextNotesCollector(IIsogypsumToolsOptionsStorage optionsStorage)
    {
        _optionsStorage = optionsStorage;
    }

    public ElementId FindTextNoteType(Document document)
    {
        // Options are loaded on each call, so a name changed in the options takes effect on the
        // next lookup.
        var equalityConstant = _optionsStorage.LoadOptions(document).ModelLineTextTypeName;

        // В случае необходимости сохранять равенство константе, применяем её, в противном случае – просто указанный тип
        if (string.IsNullOrWhiteSpace(equalityConstant))
        {
            return document.GetDefaultElementTypeId(ElementTypeGroup.TextNoteType);
        }

        var filteredElementCollector = new FilteredElementCollector(document);
        var textNoteType = filteredElementCollector
            .WherePasses(BuildElementFilter(equalityConstant))
            .FirstElement();

        // If several types matched, FirstElement takes whichever the collector returns first. If
        // none matched, the default type is used.
        return textNoteType?.Id ?? document.GetDefaultElementTypeId(ElementTypeGroup.TextNoteType);
    }

    /// <summary>
    /// Combines a TextNoteType class filter with an equality rule on the type name parameter, so
    /// only text note types with exactly that name pass.
    /// </summary>
    private static ElementFilter BuildElementFilter(string equalityConstant)
    {
        var filterRule = ParameterFilterRuleFactory
            .CreateEqualsRule(new ElementId(BuiltInParameter.SYMBOL_NAME_PARAM), equalityConstant);

        var logicalAndFilter = new LogicalAndFilter(
            new ElementClassFilter(typeof(TextNoteType)),
            new ElementParameterFilter(filterRule));

        return logicalAndFilter;
    }
}
