/*
 * Stores and reads isogypsum elevation data on Revit elements through extensible storage under
 * three schemas. The first sits on a text note and holds the elevation in feet plus the identity
 * GUID of its isogypsum. The second sits on the isogypsum curve and holds that identity. The third
 * sits on the note and holds the key of the elevation zero base. SetData first reads the curve's
 * identity, assigning one on first use, so it writes to the model and needs an open transaction.
 * Reading subtracts the base from GetElevationBaseValueFromTextNote from the stored elevation, and
 * each schema is looked up by GUID and built only when not yet registered.
 */
namespace ML.Entities.IsogypsumNotes
{
	using System;
	using Autodesk.Revit.DB;
	using Autodesk.Revit.DB.ExtensibleStorage;
	using ML.Entities.Ribbon;

	public class RevitIsogypsumElevationTextNoteStorage
		: IIsogypsumElevationTextNoteStorage
	{
		// Для изогипсы
		private readonly Guid _schemaGuid = new Guid(SchemaGuids.IsogypsumElevation);

		/// <summary>
		/// Schema placed on the isogypsum curve itself, carrying only its identity GUID; notes keep
		/// a copy of this value to point back to their curve.
		/// </summary>
		private readonly Guid _isogypsumSchemaGuid = new Guid(SchemaGuids.IsogypsumElevationIsogypsumIdentity);

		// Для надпися отметки
		private readonly Guid _elevationBaseSchemaGuid = new Guid(SchemaGuids.IsogypsumElevationTextNoteElevationBase);

		public RevitIsogypsumElevationTextNoteStorage()
		{ }

		/// <inheritdoc />
		public void SetData(
			TextNote elevationNote,
			ModelCurve isogypsum)
		{
			// Resolves to the private ModelCurve overload, which assigns a fresh identity when the
			// curve has none, unlike the public Element overload that returns Guid.Empty.
			var isogypsumIdentity = GetIsogypsumIdentity(isogypsum);

			var schema = Schema.Lookup(_schemaGuid) ?? CreateSchema();
			var entity = new Entity(schema);

			// The elevation is the Z of the curve's sketch plane origin, kept in internal feet to
			// match the Length spec of the field.
			var elevation = isogypsum.SketchPlane.GetPlane().Origin.Z;
			entity.Set(ExtensibleStorageFields.IsogypsumElevationInternal, elevation, UnitTypeId.Feet);
			entity.Set(ExtensibleStorageFields.IsogypsumElevationIsogypsumIdentity, isogypsumIdentity);
			elevationNote.SetEntity(entity);
		}

		/// <inheritdoc />
		public void SetData(
			TextNote elevationNote,
			ModelCurve isogypsum,
			string elevationBaseId)
		{
			var isogypsumIdentity = GetIsogypsumIdentity(isogypsum);

			var schema = Schema.Lookup(_schemaGuid) ?? CreateSchema();
			var entity = new Entity(schema);

			var elevation = isogypsum.SketchPlane.GetPlane().Origin.Z;
			entity.Set(ExtensibleStorageFields.IsogypsumElevationInternal, elevation, UnitTypeId.Feet);
			entity.Set(ExtensibleStorageFields.IsogypsumElevationIsogypsumIdentity, isogypsumIdentity);
			elevationNote.SetEntity(entity);

			// The base key goes into a second schema, so the note carries two separate entities
			// and the elevation entity written above is not replaced.
			var entityIsogypsumNoteElevationBase = Schema.Lookup(_elevationBaseSchemaGuid) ?? CreateSchemaTextNoteElevationBase();
			var entityIsogypsumNoteElevationBaseData = new Entity(entityIsogypsumNoteElevationBase);
			entityIsogypsumNoteElevationBaseData.Set(
				ExtensibleStorageFields.IsogypsumNoteElevationBase,
				elevationBaseId);
			elevationNote.SetEntity(entityIsogypsumNoteElevationBaseData);
		}

		/// <inheritdoc />
		public static void SetDataToElevationBaseIdForTextNote(
			TextNote elevationNote,
			string elevationBaseId)
		{
			// Writes only the base key, leaving any elevation entity already on the note
			// untouched; a second call replaces the earlier key.
			var entityIsogypsumNoteElevationBase = Schema.Lookup(new Guid(SchemaGuids.IsogypsumElevationTextNoteElevationBase)) ?? CreateSchemaTextNoteElevationBase();
			var entityIsogypsumNoteElevationBaseData = new Entity(entityIsogypsumNoteElevationBase);
			entityIsogypsumNoteElevationBaseData.Set(
				ExtensibleStorageFields.IsogypsumNoteElevationBase,
				elevationBaseId);
			elevationNote.SetEntity(entityIsogypsumNoteElevationBaseData);
		}

		/// <inheritdoc />		
		public static string? GetElevationBaseIdFromTextNote(TextNote elevationNote)
		{
			// Stays null when the base schema was never registered in this session or the note has
			// no entity under it.
			string? elevationBaseId = null;
			var schema = Schema.Lookup(new Guid(SchemaGuids.IsogypsumElevationTextNoteElevationBase));
			if (schema != null)
			{
				var entity = elevationNote.GetEntity(schema);
				if (entity != null && entity.Schema != null)
				{
					elevationBaseId = entity.Get<string>(ExtensibleStorageFields.IsogypsumNoteElevationBase);
				}
			}

			return elevationBaseId;
		}

		/// <inheritdoc />
		public static double GetElevationBaseValueFromTextNote(TextNote elevationNote)
		{
			// Every result is in internal feet. A null, empty, KnownNamesRu_.Слой or
			// KnownNamesRu_.Услоное key gives 0, so the stored elevation is shown unchanged. The
			// two origin keys take their elevation from the ribbon helpers, and a level's element
			// id gives that level's ProjectElevation, for example 9.8425.
			double elevationBase;
			Document document = elevationNote.Document;
			string? elevationBaseId = GetElevationBaseIdFromTextNote(elevationNote);
			if (elevationBaseId == null)
			{
				elevationBase = 0;
			}
			else if (elevationBaseId == string.Empty)
			{
				elevationBase = 0;
			}
			else if (elevationBaseId == KnownNamesRu_.Слой)
			{
				elevationBase = 0;
			}
			else if (elevationBaseId == KnownNamesRu_.Услоное)
			{
				elevationBase = 0;
			}
			else if (elevationBaseId == OriginNames.ProjectBasePoint)
			{
				elevationBase = RevitModelLinesRibbon.GetProjectBasePointElevation(document);
			}
			else if (elevationBaseId == OriginNames.SurveyPoint)
			{
				elevationBase = RevitModelLinesRibbon.GetSurveyPointElevation(document);
			}
			else
			{
				ElementId elementId = null;
				// Any other key is parsed as an element id; when it names no Level, for instance a
				// removed element or one of another kind, the base falls back to 0.
				elementId = ElementId.Parse(elevationBaseId);
				var element = document.GetElement(elementId);
				if (element is Level level)
				{
					double elevation = level.ProjectElevation;
					elevationBase = elevation;
				}
				else
				{
					elevationBase = 0;
				}
			}

			return elevationBase;
		}

		/// <summary>
		/// Once registered under its GUID the field layout cannot change, so all fields are
		/// declared here up front; this class writes and reads only the elevation base field.
		/// </summary>
		private static Schema CreateSchemaTextNoteElevationBase()
		{
			var schemaBuilder = new SchemaBuilder(new Guid(SchemaGuids.IsogypsumElevationTextNoteElevationBase));
			schemaBuilder.SetSchemaName(ExtensibleStorageSchemaNames.IsogypsumElevationTextNoteElevationBase);

			// Вставляем базу нуля отметки			
			schemaBuilder.AddSimpleField(ExtensibleStorageFields.IsogypsumNoteElevationBase, typeof(string));

			// Только для чтения - вставляем Id и порядковый номер шаблона аннотации
			schemaBuilder.AddSimpleField(ExtensibleStorageFields.SymbolId, typeof(string));
			schemaBuilder.AddSimpleField(ExtensibleStorageFields.NumberSymbol, typeof(string));

			// Только для чтения - вставляем полную и сокращенную цифровую части отметки
			schemaBuilder.AddSimpleField(ExtensibleStorageFields.ElevationMarkNumberFull, typeof(string));
			schemaBuilder.AddSimpleField(ExtensibleStorageFields.ElevationMarkNumberShort, typeof(string));

			// Только для чтения - вставляем полную и сокращенную цифровую части отметки - БРУС
			schemaBuilder.AddSimpleField(ExtensibleStorageFields.ElevationMarkBarNumberFull, typeof(string));
			schemaBuilder.AddSimpleField(ExtensibleStorageFields.ElevationMarkBarNumberShort, typeof(string));

			// Только для чтения - вставляем полную и сокращенную буквенную часть отметки
			schemaBuilder.AddSimpleField(ExtensibleStorageFields.ElevationMarkLetterFull, typeof(string));
			schemaBuilder.AddSimpleField(ExtensibleStorageFields.ElevationMarkLetterShort, typeof(string));

			// Только для чтения - вставляем полную и сокращенную буквенную часть отметки - БРУС
			schemaBuilder.AddSimpleField(ExtensibleStorageFields.ElevationMarkBarLetterFull, typeof(string));
			schemaBuilder.AddSimpleField(ExtensibleStorageFields.ElevationMarkBarLetterShort, typeof(string));

			var schema = schemaBuilder.Finish();
			return schema;
		}

		/// <inheritdoc />
		public string? GetText(Element elevationNote)
		{
			// Null when the note has no valid elevation entity under the elevation schema.
			var entity = GetEntity(elevationNote, _schemaGuid);

			string? text;
			var elevationBase = GetElevationBaseValueFromTextNote(elevationNote as TextNote);

			if (entity is null)
				text = null;
			else
			{
				var elevation = entity.Get<double>(ExtensibleStorageFields.IsogypsumElevationInternal, UnitTypeId.Feet);

				// Example: a stored 32.8 ft over a level at 3.28 ft gives 29.52 ft, then formatted
				// in whatever length unit the project uses.
				var convert = elevation - elevationBase;

				text = UnitFormatUtils.Format(
					elevationNote.Document.GetUnits(), SpecTypeId.Length, convert, false);
			}

			return text;
		}

		/// <inheritdoc />
		public static double GetElevation(Element elevationNote)
		{
			// Unlike GetText, no base is subtracted: the raw stored value in feet is returned, or
			// 0 when the note carries no elevation entity.
			var entity = GetEntity(elevationNote, new Guid(SchemaGuids.IsogypsumElevation));
			double result;
			if (entity is null)
				result = default;
			else
				result = entity.Get<double>(ExtensibleStorageFields.IsogypsumElevationInternal, UnitTypeId.Feet);

			return result;
		}

		/// <inheritdoc />
		public Guid GetTextNoteIsogypsumIdentity(Element elevationNote)
		{
			var entity = GetEntity(elevationNote, _schemaGuid);
			if (entity is null)
				return Guid.Empty;

			return entity.Get<Guid>(ExtensibleStorageFields.IsogypsumElevationIsogypsumIdentity);
		}

		/// <inheritdoc />
		public Guid GetIsogypsumIdentity(Element isogypsum)
		{
			// Returns Guid.Empty rather than creating an identity, so this read never modifies the
			// model.
			var entity = GetEntity(isogypsum, _isogypsumSchemaGuid);
			if (entity is null)
				return Guid.Empty;

			return entity.Get<Guid>(ExtensibleStorageFields.IsogypsumIdentity);
		}

		/// <inheritdoc />
		public Guid UpdateIdentity(ModelCurve isogypsum)
		{
			var schema = Schema.Lookup(_isogypsumSchemaGuid) ?? CreateIsogypsumSchema();
			var entity = new Entity(schema);

			// A new GUID on each call replaces any identity already on the curve, so notes holding
			// the earlier value no longer match it.
			var guid = Guid.NewGuid();
			entity.Set(ExtensibleStorageFields.IsogypsumIdentity, guid);
			isogypsum.SetEntity(entity);
			isogypsum.Document.Regenerate();

			return guid;
		}

		/// <inheritdoc />
		public bool IsHided(TextNote elevationNote)
		{
			// Visibility is checked in the note's own owner view, not the active view.
			return elevationNote.IsHidden((View)elevationNote.Document.GetElement(elevationNote.OwnerViewId));
		}

		/// <inheritdoc />
		public bool BelongsToIsogypsum(RevitTextNote elevationNote, RevitModelCurve isogypsum)
		{
			// The match needs both the stored note elevation to agree with the curve's Z and the
			// note's footprint to cross the curve; see RevitTextNote.IntersectsWith.
			return elevationNote.IntersectsWith(isogypsum.GeometryCurve);
		}

		private Guid GetIsogypsumIdentity(ModelCurve isogypsum)
		{
			var entity = GetEntity(isogypsum, _isogypsumSchemaGuid);
			return entity != null
				? entity.Get<Guid>(ExtensibleStorageFields.IsogypsumIdentity)
				: UpdateIdentity(isogypsum);
		}

		/// <summary>
		/// Shared reader: null when the schema is not registered in the session, and also when the
		/// element has no data under it, which Revit reports as an invalid entity.
		/// </summary>
		private static Entity? GetEntity(Element element, Guid identifier)
		{
			var schema = Schema.Lookup(identifier);
			if (schema is null)
				return null;

			var entity = element.GetEntity(schema);
			return entity != null && entity.IsValid() ? entity : null;
		}

		/// <summary>
		/// The elevation field has the Length spec, so Set and Get on it must pass a length unit;
		/// this class uses feet on both sides.
		/// </summary>
		private Schema CreateSchema()
		{
			var schemaBuilder = new SchemaBuilder(_schemaGuid);
			schemaBuilder.SetSchemaName(ExtensibleStorageSchemaNames.IsogypsumElevationTextNote);
			schemaBuilder.AddSimpleField(ExtensibleStorageFields.IsogypsumElevationInternal, typeof(double)).SetSpec(SpecTypeId.Length);
			schemaBuilder.AddSimpleField(ExtensibleStorageFields.IsogypsumElevationIsogypsumIdentity, typeof(Guid));
			var schema = schemaBuilder.Finish();
			return schema;
		}

		private Schema CreateIsogypsumSchema()
		{
			var schemaBuilder = new SchemaBuilder(_isogypsumSchemaGuid);
			schemaBuilder.SetSchemaName(ExtensibleStorageSchemaNames.IsogypsumIdentity);
			schemaBuilder.AddSimpleField(ExtensibleStorageFields.IsogypsumIdentity, typeof(Guid));
			var schema = schemaBuilder.Finish();
			return schema;
		}
	};
}
