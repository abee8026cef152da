/*
 * Converts a LinkElement to a Revit extensible-storage Entity and back, using a schema whose GUID
 * and name depend on the Revit version reported by IVersionChecker. Writing starts at
 * CreateEntityFromLinkElement: it gets the schema from GetOrCreateSchema, flattens the
 * subtype-specific names into one string with GetFinalType, and hands cross sections to
 * ICrossSectionStorage as sub-entities. Reading starts at CreateLinkElementFromEntity: it checks
 * the entity's schema GUID, reads every field and picks the LinkElement subtype from the stored
 * CivilElementType. The field names come from the Field enum, so reading and writing share one
 * naming source.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using InsertCivilData.Common;
using InsertCivilData.Entities.LinkFileManagerNS.Storages.CrossSectionWithMaterialStorageNS;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.RoadwayStaCollectorNS;
using InsertCivilData.Entities.VersionCheckerNS;
using System;
using System.Collections.Generic;
using System.Linq;

namespace InsertCivilData.Entities.LinkFileManagerNS.Storages.LinkElementStorageNS
{
    /// <summary>
    /// Хранилище связевых данных для <see cref="LinkElement"/>.
    /// Записывает <see cref="LinkElement"/> в одну запись расширяемого хранилища.
    /// </summary>
    internal partial class LinkElementStorage : ILinkElementStorage
    {
        /// <summary>
        /// Builds and reads the sub-entities in the CrossSections array, and supplies the
        /// sub-schema GUID those entities must carry.
        /// </summary>
        private readonly ICrossSectionStorage _crossSectionWithMaterialStorage;

        /// <summary>
        /// Each member's ToString() is used as a schema field name. Renaming a member renames the
        /// field, so entities stored under an existing GUID would no longer match it.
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
            AllStas
        }

        /// <summary>
        /// LinkFileStorage uses the same base name, so the two schemas are told apart only by their
        /// GUIDs.
        /// </summary>
        private const string BaseName = "LinkFileStorage";
        private readonly Guid _guid;
        private readonly string _schemaName;

        /// <summary>
        /// Joins the name and profile parts in GetFinalType, and splits them again when reading.
        /// </summary>
        private string _separator = "|";

        /// <summary>
        /// Only one of these two GUIDs is used, chosen once in the constructor by GetGuid.
        /// </summary>
        private readonly Guid _guid2024 = new Guid("2e76e365-7f37-44c1-904b-7ff19ce293b1");
        private readonly Guid _guid2023 = new Guid("713b53a7-3bfe-41e6-879e-d17c32414340");

        /// <summary>
        /// The version is read only once, so the GUID and schema name stay fixed for the life of
        /// this instance.
        /// </summary>
        public LinkElementStorage(
            ICrossSectionStorage crossSectionWithMaterialStorage,
            IVersionChecker versionChecker)
        {
            _crossSectionWithMaterialStorage = crossSectionWithMaterialStorage;

            var version = versionChecker.GetVersion();
            _guid = GetGuid(version);
            _schemaName = GetSchemaName(version);
        }

        public Guid Guid => _guid;

        /// <summary>
        /// For version 2024 the name is "LinkFileStorage_2024_v5". For a null version or one of
        /// 2023 or lower, it is the bare base name.
        /// </summary>
        private string GetSchemaName(int? version)
        {
            if (!version.HasValue)
            {
                return BaseName;
            }

            return version > 2023 ? $"{BaseName}_{version}_v5" : BaseName;
        }

        /// <summary>
        /// Uses the same threshold as GetSchemaName, so the name and GUID always change together.
        /// Null falls back to the 2023 GUID.
        /// </summary>
        private Guid GetGuid(int? version)
        {
            if (!version.HasValue)
            {
                return _guid2023;
            }

            return version > 2023 ? _guid2024 : _guid2023;
        }

        /// <summary>
        /// Получает или создает схему
        /// </summary>
        public Schema GetOrCreateSchema()
        {
            // Lookup returns null when no schema with this GUID exists in the session. In that
            // case the schema is built here once and reused by later lookups.
            var schema = Schema.Lookup(_guid);

            if (schema == null || !schema.IsValidObject)
            {
                schema = CreateSchema();
            }

            return schema;
        }

        /// <summary>
        /// The field set must match every Set and Get call in this class. Revit does not allow a
        /// schema with an existing GUID to be changed, so adding a field means using a new GUID.
        /// </summary>
        private Schema CreateSchema()
        {
            var schemaBuilder = new SchemaBuilder(_guid);
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
            schemaBuilder.SetSchemaName(_schemaName);

            schemaBuilder.AddSimpleField(Field.Type.ToString(), typeof(string));
            schemaBuilder.AddSimpleField(Field.CivilElementType.ToString(), typeof(int));
            schemaBuilder.AddArrayField(Field.ElementId.ToString(), typeof(ElementId));
            var crossSectionField = schemaBuilder.AddArrayField(Field.CrossSections.ToString(), typeof(Entity));
            // Entities put into this array must have been built with the cross-section storage's
            // schema, or Entity.Set rejects them.
            crossSectionField.SetSubSchemaGUID(_crossSectionWithMaterialStorage.Guid);
            schemaBuilder.AddMapField(Field.CrossSectionsDict.ToString(), typeof(string), typeof(string));
            schemaBuilder.AddSimpleField(Field.SelectedMaterialId.ToString(), typeof(ElementId));
            schemaBuilder.AddSimpleField(Field.SelectedCategoryId.ToString(), typeof(ElementId));
            // Extensible storage has no nullable bool. IsSelected is therefore kept as a presence
            // flag plus a value.
            schemaBuilder.AddSimpleField(Field.IsSelectedHasValue.ToString(), typeof(bool));
            schemaBuilder.AddSimpleField(Field.IsSelectedValue.ToString(), typeof(bool));
            // Double fields need a spec. Length fits the UnitTypeId.Feet unit used when writing
            // and reading, which is Revit's internal length unit, so values are not converted.
            schemaBuilder.AddSimpleField(Field.StartSta.ToString(), typeof(double)).SetSpec(SpecTypeId.Length);
            schemaBuilder.AddSimpleField(Field.EndSta.ToString(), typeof(double)).SetSpec(SpecTypeId.Length);
            schemaBuilder.AddSimpleField(Field.AbsoluteStartSta.ToString(), typeof(double)).SetSpec(SpecTypeId.Length);
            schemaBuilder.AddSimpleField(Field.AbsoluteEndSta.ToString(), typeof(double)).SetSpec(SpecTypeId.Length);
            // Holds every station of the element in one array. When AllStas is null, an empty list
            // is written in its place.
            schemaBuilder.AddArrayField(Field.AllStas.ToString(), typeof(double)).SetSpec(SpecTypeId.Length);

            return schemaBuilder.Finish();
        }

        /// <summary>
        /// Создает расширяемое хранилище для связевого элемента.
        /// </summary>
        /// <param name="linkElement"><see cref="LinkElement"/>.</param>
        public Entity CreateEntityFromLinkElement(LinkElement linkElement)
        {
            // Each call builds a new, unsaved Entity. The caller decides which element it is
            // stored on.
            var entity = new Entity(GetOrCreateSchema());
            var finalType = GetFinalType(linkElement);
            entity.Set(Field.Type.ToString(), finalType);
            entity.Set(Field.ElementId.ToString(), linkElement.ElementIds);

            var crossSectionsEntity = GetCrossSectionEntities(linkElement);
            entity.Set(Field.CrossSections.ToString(), crossSectionsEntity);

            var dict = linkElement.SolidToCrossSectionNameDict;
            entity.Set(Field.CrossSectionsDict.ToString(), dict);
            entity.Set(Field.CivilElementType.ToString(), (int)linkElement.CivilElementType);

            // A missing material or category is stored as InvalidElementId, because the field
            // cannot hold null.
            entity.Set(Field.SelectedMaterialId.ToString(), linkElement.Material?.Id ?? ElementId.InvalidElementId);
            entity.Set(Field.SelectedCategoryId.ToString(), linkElement.Category?.Id ?? ElementId.InvalidElementId);
            entity.Set(Field.IsSelectedHasValue.ToString(), linkElement.IsSelected.HasValue);
            // IsSelectedValue is written only when a value exists. The reader checks
            // IsSelectedHasValue first, so it never reads the unset field.
            if (linkElement.IsSelected.HasValue)
            {
                entity.Set(Field.IsSelectedValue.ToString(), linkElement.IsSelected.Value);
            }

            // The station fields are written for every element type, but only the Roadway branch
            // of CreateLinkElementFromEntity reads them back.
            entity.Set(Field.StartSta.ToString(), linkElement.StartStationSta, UnitTypeId.Feet);
            entity.Set(Field.EndSta.ToString(), linkElement.EndStationSta, UnitTypeId.Feet);
            entity.Set(Field.AbsoluteStartSta.ToString(), linkElement.AbsoluteStartSta, UnitTypeId.Feet);
            entity.Set(Field.AbsoluteEndSta.ToString(), linkElement.AbsoluteEndSta, UnitTypeId.Feet);
            entity.Set(Field.AllStas.ToString(), linkElement.AllStas ?? new List<double>(), UnitTypeId.Feet);

            return entity;
        }

        /// <summary>
        /// Road names become "Type|Profile|Extra1|Extra2…", and an alignment with a profile becomes
        /// "Alignment|Profile". Every other element keeps its plain Type.
        /// </summary>
        private string GetFinalType(LinkElement linkElement)
        {
            switch (linkElement)
            {
                case RoadwayLinkElement road:
                    {
                        // With Type "R", ProfileName "P1" and ProfileNames P2 and P3, the result
                        // is "R|P1|P2|P3". If ProfileName is null, the result still starts with
                        // "R|".
                        var simpleType = $"{road.Type}{_separator}{road.ProfileName?.NameWithType}";
                        var profileNames = string.Join(string.Empty,
                            road.ProfileNames.Cast<ProfileWithType>().Select(s => _separator + s.NameWithType)
                                .ToList());
                        return simpleType + profileNames;
                    }

                case AlignmentWithProfileLinkElement withProfileLinkElement:
                    {
                        // SeparateType splits this back at the first separator. A separator inside
                        // the alignment name would therefore shift the split.
                        return $"{withProfileLinkElement.AlignmentName}{_separator}{withProfileLinkElement.ProfileName.NameWithType}";
                    }

                default:
                    return linkElement.Type;
            }
        }

        /// <summary>
        /// Each cross section becomes a sub-entity through the cross-section storage, in the
        /// element's own order.
        /// </summary>
        private IList<Entity> GetCrossSectionEntities(LinkElement linkElement)
        {
            return linkElement.CrossSectionElements.Select(_crossSectionWithMaterialStorage.CreateEntity).ToList();
        }

        /// <summary>
        /// Создает <see cref="LinkElement"/> из данных расширяемого хранилища.
        /// </summary>
        public LinkElement CreateLinkElementFromEntity(Document doc, Entity linkElementEntity)
        {
            // Returns null for a null or invalid entity, and for one written under the other
            // version's schema GUID.
            if (!IsValidEntity(linkElementEntity))
            {
                return null;
            }

            var type = linkElementEntity.Get<string>(Field.Type.ToString());
            var elementIds = linkElementEntity.Get<IList<ElementId>>(Field.ElementId.ToString());
            var crossSections = GetCrossSections(linkElementEntity);
            var solidToCrossSectionNameDict = linkElementEntity.Get<IDictionary<string, string>>(Field.CrossSectionsDict.ToString());
            // The stored integer decides which subtype is built in the switch below.
            var civilElementType = (CivilElementType)linkElementEntity.Get<int>(Field.CivilElementType.ToString());
            var selectedMaterialId = linkElementEntity.Get<ElementId>(Field.SelectedMaterialId.ToString());
            var selectedCategoryId = linkElementEntity.Get<ElementId>(Field.SelectedCategoryId.ToString());
            var isSelectedHasValue = linkElementEntity.Get<bool>(Field.IsSelectedHasValue.ToString());
            // Uses the presence flag to restore null, because the stored bool alone cannot tell
            // null from false.
            bool? isSelected = isSelectedHasValue ? linkElementEntity.Get<bool>(Field.IsSelectedValue.ToString()) : default(bool?);
            var startSta = linkElementEntity.Get<double>(Field.StartSta.ToString(), UnitTypeId.Feet);
            var endSta = linkElementEntity.Get<double>(Field.EndSta.ToString(), UnitTypeId.Feet);
            var absStartSta =
                linkElementEntity.Get<double>(Field.AbsoluteStartSta.ToString(), UnitTypeId.Feet);
            var absEndSta =
                linkElementEntity.Get<double>(Field.AbsoluteEndSta.ToString(), UnitTypeId.Feet);
            var allStas = linkElementEntity.Get<IList<double>>(Field.AllStas.ToString(), UnitTypeId.Feet);

            // Each branch passes only the fields its subtype accepts. Stations go only to roads,
            // isSelected only to topography and alignments, and alignments get no cross sections.
            switch (civilElementType)
            {
                case CivilElementType.Roadway:
                    // Splits the combined road string written by GetFinalType back into the road
                    // type, its main profile and the extra profiles.
                    var (roadType, road, profiles) = SeparateTypeAndProfiles(type);
                    return new RoadwayLinkElement(roadType, elementIds, crossSections, solidToCrossSectionNameDict, civilElementType,
                        selectedMaterialId, selectedCategoryId, startSta, endSta, absStartSta, absEndSta, allStas, road, profiles);

                case CivilElementType.Topography:
                    return new TopographyLinkElement(type, elementIds, crossSections, solidToCrossSectionNameDict, civilElementType,
                        selectedMaterialId, selectedCategoryId, isSelected);

                case CivilElementType.AlignmentWithProfile:
                    // Expects at least one separator in the string, as GetFinalType writes it for
                    // this element type.
                    var (alignmentType, profileName) = SeparateType(type);
                    return new AlignmentWithProfileLinkElement(alignmentType, profileName, elementIds, isSelected);

                default:
                    return new LinkElement(type, elementIds, crossSections, solidToCrossSectionNameDict, civilElementType,
                        selectedMaterialId, selectedCategoryId);
            }
        }

        /// <summary>
        /// Splits type at the given separator positions. The end of the string is added as a final
        /// cut. For "R|A|B" with indexes 1 and 3, it yields R, A and B.
        /// </summary>
        private string[] GetParts(string type, List<int> indexes, int separatorLength)
        {
            var list = new List<string>();

            var startIndex = 0;
            var allIndexes = indexes.Append(type.Length);
            foreach (var index in allIndexes.ToList())
            {
                var length = index - startIndex;
                // Empty and whitespace-only segments, for example between two adjacent separators,
                // are left out of the result.
                var subType = length > 0 ? type.Substring(startIndex, length) : string.Empty;
                if (!string.IsNullOrWhiteSpace(subType))
                {
                    list.Add(subType);
                }

                // startIndex moves past the segment and the separator even when the segment was
                // skipped, so later cuts stay aligned.
                startIndex += subType.Length + separatorLength;
            }

            return list.ToArray();
        }

        /// <summary>
        /// Returns the start position of each non-overlapping match, for example 1 and 3 for "|" in
        /// "a|b|c". An empty search value gives an empty list.
        /// </summary>
        private List<int> AllIndexesOf(string str, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return new List<int>();
            }

            var indexes = new List<int>();
            // Stepping by value.Length makes the next search begin after the current match. This
            // keeps the loop moving forward until IndexOf returns -1.
            for (var index = 0; ; index += value.Length)
            {
                index = str.IndexOf(value, index);
                if (index == -1)
                    return indexes;
                indexes.Add(index);
            }
        }

        private (string type, string profileName) SeparateType(string type)
        {
            // Only the first separator counts. The profile part keeps any later separators, so
            // "A|P|Q" gives "A" and "P|Q".
            var separatorIndex = type.IndexOf(_separator, StringComparison.InvariantCultureIgnoreCase);
            var type0 = type.Substring(0, separatorIndex);
            var new0Index = separatorIndex + _separator.Length;
            var profile = type.Substring(new0Index, type.Length - new0Index);
            return (type0, profile);
        }

        private IList<CrossSectionElement> GetCrossSections(Entity linkElementEntity)
        {
            // Sub-entities the cross-section storage cannot turn into an element come back as null
            // and are dropped here.
            var crossSections = linkElementEntity
                .Get<IList<Entity>>(Field.CrossSections.ToString())
                .Select(_crossSectionWithMaterialStorage.Get)
                .Where(x => x != null);
            return crossSections.ToList();
        }

        private bool IsValidEntity(Entity entity)
        {
            // A null entity is checked first, so the member calls after it are not reached.
            if (entity == null || !entity.IsValid() || !entity.IsValidObject)
            {
                return false;
            }

            // Compares with this instance's version-specific GUID.
            return entity.SchemaGUID.Equals(Guid);
        }
    }
}
