/*
 * Converts a LinkElement to and from a Revit extensible-storage Entity so it can be kept in the
 * document. On write, CreateEntityFromLinkElement builds an entity on the schema from
 * GetOrCreateSchema, packs names into one separator-joined Type string and passes each cross
 * section to the injected cross-section storage. On read, CreateLinkElementFromEntity checks the
 * schema GUID, reads every field back and picks the subclass to build from the stored
 * CivilElementType. The schema GUID and name are fixed once in the constructor from the host
 * version, so writing and reading through one instance use the same schema.
 */
namespace InsertCivilData.Entities.LinkFileManagerNS.Storages.LinkElementStorageNS
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Autodesk.Revit.DB;
	using Autodesk.Revit.DB.ExtensibleStorage;
	using InsertCivilData.Common;
	using InsertCivilData.Entities.LinkFileManagerNS.Storages.CrossSectionWithMaterialStorageNS;
	using InsertCivilData.Entities.MainViewItemNS;
	using InsertCivilData.Entities.RoadwayStaCollectorNS;
	using InsertCivilData.Entities.VersionCheckerNS;

	internal partial class LinkElementStorage : ILinkElementStorage
	{
		/// <summary>
		/// Builds and reads the nested cross-section entities; its Guid is the sub-schema of the
		/// CrossSections array field, so every item in that array must be an entity of its schema.
		/// </summary>
		private readonly ICrossSectionStorage _crossSectionWithMaterialStorage;

		private const string BaseName = "LinkFileStorage";
		/// <summary>
		/// Schema GUID picked in the constructor from the two below; every entity written uses it,
		/// and reading accepts only entities that carry it.
		/// </summary>
		private readonly Guid _guid;
		private readonly Guid _guid2024 = new("AF1B8BC3-3157-44C6-92F6-260800BF087F");
		private readonly Guid _guid2023 = new("C53B4F75-6780-4528-AE88-EC32AB10DB8D");
		private readonly string _schemaName;
		/// <summary>
		/// Joins the element type with alignment and profile names in the stored Type string;
		/// reading splits on this sequence, so the joined names should not contain it.
		/// </summary>
		private string _separator = "^!";

		public LinkElementStorage(
			ICrossSectionStorage crossSectionWithMaterialStorage,
			IVersionChecker versionChecker)
		{
			_crossSectionWithMaterialStorage = crossSectionWithMaterialStorage;
			// The version is read once here, so the GUID and schema name stay fixed for the life
			// of the instance.
			int? version = versionChecker.GetVersion();
			_guid = GetGuid(version);
			_schemaName = GetSchemaName(version);
		}

		public Guid Guid => _guid;

		/// <summary>
		/// Versions above 2023 map to the 2024 GUID and the name LinkFileStorage2024; null and 2023
		/// or lower map to the 2023 GUID and LinkFileStorage. For example 2025 gives the 2024 pair
		/// and 2022 the 2023 pair; GetGuid below follows the same split.
		/// </summary>
		private string GetSchemaName(int? version)
		{
			if (version == null)
			{
				return BaseName;
			}

			if (version > 2023)
			{
				return $"{BaseName}2024";
			}

			return BaseName;
		}

		private Guid GetGuid(int? version)
		{
			if (version == null)
			{
				return _guid2023;
			}

			if (version > 2023)
			{
				return _guid2024;
			}

			return _guid2023;
		}

		public Schema GetOrCreateSchema()
		{
			// Reuses a schema already registered under the GUID and builds one only when none
			// exists or the found one is no longer valid.
			Schema schema = Schema.Lookup(_guid);
			if (schema == null ||
				!schema.IsValidObject)
			{
				schema = CreateSchema();
			}

			return schema;
		}

		/// <summary>
		/// Field names come from the Field member names, so renaming a member changes the stored
		/// field name and entities saved earlier no longer expose that value. The length-spec
		/// fields need a unit on every Set and Get, which the callers supply as feet.
		/// </summary>
		private Schema CreateSchema()
		{
			SchemaBuilder schemaBuilder = new(_guid);
			schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
			schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
			schemaBuilder.SetSchemaName(_schemaName);
			schemaBuilder.AddSimpleField(Field.Type.ToString(), typeof(string));
			schemaBuilder.AddSimpleField(Field.CivilElementType.ToString(), typeof(int));
			schemaBuilder.AddArrayField(Field.ElementId.ToString(), typeof(ElementId));
			schemaBuilder.AddArrayField(Field.CrossSections.ToString(), typeof(Entity))
				.SetSubSchemaGUID(_crossSectionWithMaterialStorage.Guid);
			schemaBuilder.AddMapField(Field.CrossSectionsDict.ToString(), typeof(string), typeof(string));
			schemaBuilder.AddSimpleField(Field.SelectedMaterialId.ToString(), typeof(ElementId));
			schemaBuilder.AddSimpleField(Field.SelectedCategoryId.ToString(), typeof(ElementId));
			schemaBuilder.AddSimpleField(Field.IsSelectedHasValue.ToString(), typeof(bool));
			schemaBuilder.AddSimpleField(Field.IsSelectedValue.ToString(), typeof(bool));
			schemaBuilder.AddSimpleField(Field.StartSta.ToString(), typeof(double))
				.SetSpec(SpecTypeId.Length);
			schemaBuilder.AddSimpleField(Field.EndSta.ToString(), typeof(double))
				.SetSpec(SpecTypeId.Length);
			schemaBuilder.AddSimpleField(Field.AbsoluteStartSta.ToString(), typeof(double))
				.SetSpec(SpecTypeId.Length);
			schemaBuilder.AddSimpleField(Field.AbsoluteEndSta.ToString(), typeof(double))
				.SetSpec(SpecTypeId.Length);
			schemaBuilder.AddArrayField(Field.AllStas.ToString(), typeof(double))
				.SetSpec(SpecTypeId.Length);
			return schemaBuilder.Finish();
		}

		public Entity CreateEntityFromLinkElement(LinkElement linkElement)
		{
			Entity entity = new(GetOrCreateSchema());
			// Packs the type and, for roadway or alignment elements, their profile names into one
			// string; see GetFinalType.
			string finalType = GetFinalType(linkElement);
			entity.Set(Field.Type.ToString(), finalType);
			entity.Set(Field.ElementId.ToString(), linkElement.ElementIds);

			IList<Entity> crossSectionEntities = GetCrossSectionEntities(linkElement);
			entity.Set(Field.CrossSections.ToString(), crossSectionEntities);

			IDictionary<string, string> solidToCrossSectionNameDict = linkElement.SolidToCrossSectionNameDict;
			entity.Set(Field.CrossSectionsDict.ToString(), solidToCrossSectionNameDict);

			entity.Set(Field.CivilElementType.ToString(), (int)linkElement.CivilElementType);
			entity.Set(
				Field.SelectedMaterialId.ToString(),
				linkElement.Material?.Id ?? ElementId.InvalidElementId);
			entity.Set(
				Field.SelectedCategoryId.ToString(),
				linkElement.Category?.Id ?? ElementId.InvalidElementId);
			// The nullable IsSelected is stored as two booleans: a presence flag, and the value
			// only when present. When absent, IsSelectedValue keeps its field default and is never
			// read back, because the flag is false.
			entity.Set(Field.IsSelectedHasValue.ToString(), linkElement.IsSelected.HasValue);
			if (linkElement.IsSelected.HasValue)
			{
				entity.Set(Field.IsSelectedValue.ToString(), linkElement.IsSelected.Value);
			}

			// Stations are written in feet, and the read side asks for the same unit, so values
			// round-trip unchanged.
			entity.Set(Field.StartSta.ToString(), linkElement.StartStationSta, UnitTypeId.Feet);
			entity.Set(Field.EndSta.ToString(), linkElement.EndStationSta, UnitTypeId.Feet);
			entity.Set(Field.AbsoluteStartSta.ToString(), linkElement.AbsoluteStartSta, UnitTypeId.Feet);
			entity.Set(Field.AbsoluteEndSta.ToString(), linkElement.AbsoluteEndSta, UnitTypeId.Feet);
			// A null station list is stored as an empty array.
			entity.Set(Field.AllStas.ToString(), linkElement.AllStas ?? new List<double>(), UnitTypeId.Feet);
			return entity;
		}

		/// <summary>
		/// Roadway gives the type, the main profile, then every entry of ProfileNames, each
		/// preceded by the separator, e.g. type R, profile P1 and profiles P2, P3 give
		/// R^!P1^!P2^!P3; a null main profile leaves an empty slot after the first separator.
		/// Alignment-with-profile gives alignment name and profile name; any other element gives
		/// its plain Type.
		/// </summary>
		private string GetFinalType(LinkElement linkElement)
		{
			if (linkElement is RoadwayLinkElement roadwayLinkElement)
			{
				string first = linkElement.Type + _separator + linkElement.ProfileName?.NameWithType;
				string second = string.Join(
					string.Empty,
					roadwayLinkElement.ProfileNames
						.Cast<ProfileWithType>()
						.Select(s => _separator + s.NameWithType)
						.ToList());
				return first + second;
			}

			if (linkElement is AlignmentWithProfileLinkElement alignmentElement)
			{
				string first = alignmentElement.AlignmentName + _separator + alignmentElement.ProfileName.NameWithType;
				return first;
			}

			return linkElement.Type;
		}

		/// <summary>
		/// Turns each cross section into an entity through the cross-section storage, keeping their
		/// order.
		/// </summary>
		private IList<Entity> GetCrossSectionEntities(LinkElement linkElement)
		{
			return linkElement.CrossSectionElements
				.Select(_crossSectionWithMaterialStorage.CreateEntity)
				.ToList();
		}

		/// <summary>
		/// Returns null when the entity is null, invalid or written under a different schema GUID,
		/// such as the one chosen for another host version.
		/// </summary>
		public LinkElement? CreateLinkElementFromEntity(
			Document doc,
			Entity linkElementEntity)
		{
			if (!IsValidEntity(linkElementEntity))
			{
				return null;
			}

			string type = linkElementEntity.Get<string>(Field.Type.ToString());
			IList<ElementId> elementIds = linkElementEntity.Get<IList<ElementId>>(Field.ElementId.ToString());
			IList<CrossSectionElement> crossSections = GetCrossSections(linkElementEntity);
			IDictionary<string, string> solidToCrossSectionNameDict =
				linkElementEntity.Get<IDictionary<string, string>>(Field.CrossSectionsDict.ToString());
			CivilElementType civilElementType = (CivilElementType)linkElementEntity.Get<int>(Field.CivilElementType.ToString());
			ElementId materialId = linkElementEntity.Get<ElementId>(Field.SelectedMaterialId.ToString());
			ElementId categoryId = linkElementEntity.Get<ElementId>(Field.SelectedCategoryId.ToString());
			bool isSelectedHasValue = linkElementEntity.Get<bool>(Field.IsSelectedHasValue.ToString());
			double startSta = linkElementEntity.Get<double>(Field.StartSta.ToString(), UnitTypeId.Feet);
			double endSta = linkElementEntity.Get<double>(Field.EndSta.ToString(), UnitTypeId.Feet);
			double absoluteStart = linkElementEntity.Get<double>(Field.AbsoluteStartSta.ToString(), UnitTypeId.Feet);
			double absoluteEnd = linkElementEntity.Get<double>(Field.AbsoluteEndSta.ToString(), UnitTypeId.Feet);
			IList<double> allStas = linkElementEntity.Get<IList<double>>(Field.AllStas.ToString(), UnitTypeId.Feet);
			// Read only when the presence flag is set; otherwise the element gets null.
			bool? isSelected = isSelectedHasValue
				? linkElementEntity.Get<bool>(Field.IsSelectedValue.ToString())
				: null;
			// The stored CivilElementType decides the subclass. Only Roadway and
			// AlignmentWithProfile unpack names from the Type string, and the AlignmentWithProfile
			// element is built from names, ids and selection alone, so the other values read above
			// are not passed to it.
			switch (civilElementType)
			{
				case CivilElementType.Roadway:
					(string type, ProfileWithType profileName, List<ProfileWithType> profileNames) triple =
						SeparateTypeAndProfiles(type);
					return new RoadwayLinkElement(
						triple.type,
						elementIds,
						crossSections,
						solidToCrossSectionNameDict,
						civilElementType,
						materialId,
						categoryId,
						startSta,
						endSta,
						absoluteStart,
						absoluteEnd,
						allStas,
						triple.profileName,
						triple.profileNames);
				case CivilElementType.Topography:
					// Topography keeps the selection state but no stations.
					return new TopographyLinkElement(
						type,
						elementIds,
						crossSections,
						solidToCrossSectionNameDict,
						civilElementType,
						materialId,
						categoryId,
						isSelected);
				case CivilElementType.AlignmentWithProfile:
					(string alignmentName, string profileName) tuple = SeparateType(type);
					string alignmentName1 = tuple.alignmentName;
					string profileName1 = tuple.profileName;
					return new AlignmentWithProfileLinkElement(
						alignmentName1,
						profileName1,
						elementIds,
						isSelected);
				// Any other type becomes a plain LinkElement without stations or selection.
				default:
					return new LinkElement(
						type,
						elementIds,
						crossSections,
						solidToCrossSectionNameDict,
						civilElementType,
						materialId,
						categoryId);
			}
		}

		/// <summary>
		/// Cuts the string at the given separator start indexes and drops empty or whitespace-only
		/// pieces. For A^!^!C with indexes 1 and 3 and length 2, the ends are 1, 3, 6: A is taken
		/// and prevIndex moves to 3, the empty piece moves it to 5, then C is taken.
		/// </summary>
		private string[] GetParts(string type, List<int> indexes, int separatorLength)
		{
			List<string> parts = new();
			int prevIndex = 0;
			List<int> starts = indexes.Append(type.Length).ToList();
			for (int i = 0; i < starts.Count; i++)
			{
				int length = starts[i] - prevIndex;
				string part = length > 0
					? type.Substring(prevIndex, length)
					: string.Empty;
				if (!string.IsNullOrWhiteSpace(part))
				{
					parts.Add(part);
				}

				// Moves past the piece and the separator after it; an empty piece still skips its
				// separator.
				prevIndex = prevIndex + part.Length + separatorLength;
			}

			return parts.ToArray();
		}

		/// <summary>
		/// Returns the start indexes of non-overlapping matches from left to right; a null or empty
		/// value yields an empty list.
		/// </summary>
		private List<int> AllIndexesOf(string str, string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return new List<int>();
			}

			List<int> indexes = new();
			int index = 0;
			while (true)
			{
				index = str.IndexOf(value, index);
				if (index == -1)
				{
					return indexes;
				}

				indexes.Add(index);

				// Skipping the whole match keeps matches from overlapping.
				index += value.Length;
			}
		}

		/// <summary>
		/// Splits at the first separator only, so any later separators remain in the profile name;
		/// the string must contain the separator, because an index of -1 makes Substring throw.
		/// </summary>
		private (string alignmentName, string profileName) SeparateType(string type)
		{
			int secondSeparatorIndex = type.IndexOf(_separator, StringComparison.InvariantCultureIgnoreCase);
			string alignmentName = type.Substring(0, secondSeparatorIndex);
			int profileNameIndex = secondSeparatorIndex + _separator.Length;
			string profileName = type.Substring(profileNameIndex, type.Length - profileNameIndex);
			return (alignmentName, profileName);
		}

		/// <summary>
		/// Cross-section entities for which the cross-section storage returns null are dropped.
		/// </summary>
		private IList<CrossSectionElement> GetCrossSections(Entity linkElementEntity)
		{
			return linkElementEntity
				.Get<IList<Entity>>(Field.CrossSections.ToString())
				.Select(_crossSectionWithMaterialStorage.Get)
				.Where(x => x != null)
				.ToList();
		}

		/// <summary>
		/// Accepts only live entities whose schema GUID equals this instance's version-based GUID.
		/// </summary>
		private bool IsValidEntity(Entity entity)
		{
			if (entity != null
				&& entity.IsValid()
				&& entity.IsValidObject)
			{
				return entity.SchemaGUID.Equals(Guid);
			}

			return false;
		}

		/// <summary>
		/// Member names double as stored field names; the order of members here does not affect the
		/// schema.
		/// </summary>
		private enum Field
		{
			Type,
			ElementId,
			CrossSections,
			CrossSectionsDict,
			CivilElementType,
			SelectedMaterialId,
			SelectedCategoryId,
			IsSelectedHasValue,
			IsSelectedValue,
			AbsoluteStartSta,
			AbsoluteEndSta,
			StartSta,
			EndSta,
			AllStas,
		}
	}
}
