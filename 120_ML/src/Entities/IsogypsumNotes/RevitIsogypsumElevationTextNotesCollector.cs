/*
 * Picks the text note type for new isogypsum notes from the name saved in the document's isogypsum
 * tool options, falling back to the document's default text note type when the name is blank or no
 * type carries it.
 */
namespace ML.Entities.IsogypsumNotes
{
	using Autodesk.Revit.DB;
	using ML.Services;

	/// <summary>
	/// Коллектор текстовых примечаний изогипс.
	/// </summary>
	public class RevitIsogypsumElevationTextNotesCollector
		: IIsogypsumElevationTextNotesCollector
	{
		private const BuiltInParameter SymbolNameBuiltInParameter = BuiltInParameter.SYMBOL_NAME_PARAM;

		private readonly IIsogypsumToolsOptionsStorage _optionsStorage;

		/// <summary>
		/// Создает экземпляр <see cref="RevitIsogypsumElevationTextNotesCollector"/>.
		/// </summary>
		/// <param name="optionsStorage"></param>
		public RevitIsogypsumElevationTextNotesCollector(
			IIsogypsumToolsOptionsStorage optionsStorage)
		{
			_optionsStorage = optionsStorage;
		}

		/// <inheritdoc />
		public ElementId FindTextNoteType(Document document)
		{
			var name = _optionsStorage.LoadOptions(document).ModelLineTextTypeName;
			if (string.IsNullOrWhiteSpace(name))
				return document.GetDefaultElementTypeId(ElementTypeGroup.TextNoteType);

			FilteredElementCollector collector = new FilteredElementCollector(document);

			// When several types share the name, the first one the collector yields is used.
			return collector.WherePasses(CreateFilterByName(name)).FirstElement()?.Id
				?? document.GetDefaultElementTypeId(ElementTypeGroup.TextNoteType);
		}

		private static ElementFilter CreateFilterByName(string name)
		{
			// The type name parameter must equal the stored name, and the class filter keeps other
			// element types with the same name out.
			FilterRule getTypeFilter = ParameterFilterRuleFactory.CreateEqualsRule(new ElementId(SymbolNameBuiltInParameter), name);

			return new LogicalAndFilter(
				new ElementClassFilter(typeof(TextNoteType)),
				new ElementParameterFilter(getTypeFilter));
		}
	}
}
