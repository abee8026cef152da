/*
 * Converts a LinkFile to an extensible-storage Entity and back. The schema holds the load date,
 * the file path, the coordinate-system code and an array of link-element sub-entities built by
 * ILinkElementStorage. Its GUID and name are chosen by Revit version in the same way as in
 * LinkElementStorage. When the coordinate system is CenterToCenter, the Date field also carries
 * the link file's bounding-box center after a separator. Reading splits that string again and
 * restores the date, coordinate system and center point on a new LinkFile.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using InsertCivilData.Common;
using InsertCivilData.Entities.LinkFileManagerNS.Storages.LinkElementStorageNS;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using InsertCivilData.Entities.VersionCheckerNS;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace InsertCivilData.Entities.LinkFileManagerNS.Storages.LinkFileStorageNS
{
    /// <summary>
    /// Хранилище связевых данных для <see cref="LinkFile"/>.
    /// </summary>
    internal class LinkFileStorage : ILinkFileStorage
    {
        /// <summary>
        /// Builds and reads the link-element sub-entities, and supplies their sub-schema GUID.
        /// </summary>
        private readonly ILinkElementStorage _linkElementStorage;
        private readonly Guid _guid;
        private readonly string _schemaName;

        /// <summary>
        /// LinkElementStorage uses the same base name, so the two schemas are told apart only by
        /// their GUIDs.
        /// </summary>
        private const string BaseName = "LinkFileStorage";
        private readonly Guid _guid2024 = new Guid("deceb26c-f5a1-4b63-9c6c-7823f2e0e06e");
        private readonly Guid _guid2023 = new Guid("63c07cf5-8d9a-4eb0-8179-7b20abf95754");

        /// <summary>
        /// Separates the date from the insert point inside the Date field.
        /// </summary>
        private string _separator = "|";
        /// <summary>
        /// Separates X, Y and Z. This is safe from decimal commas because the numbers are always
        /// written with the invariant culture.
        /// </summary>
        private char _coordSeparator = ',';

        /// <summary>
        /// Member names become schema field names through ToString(). Renaming one no longer
        /// matches data stored under an existing GUID.
        /// </summary>
        private enum Field
        {
            FilePath,
            Date,
            LinkElements,
            CoordinateSystem
        }

        public LinkFileStorage(
            ILinkElementStorage linkElementStorage,
            IVersionChecker versionChecker)
        {
            _linkElementStorage = linkElementStorage;

            var version = versionChecker.GetVersion();
            _guid = GetGuid(version);
            _schemaName = GetSchemaName(version);
        }

        public Guid Guid => _guid;

        private string GetSchemaName(int? version)
        {
            if (!version.HasValue)
            {
                return BaseName;
            }

            return version > 2023 ? $"{BaseName}_{version}_v5" : BaseName;
        }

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
            // Lookup returns null when the schema is not yet registered in the session, and the
            // schema is then built once.
            var schema = Schema.Lookup(_guid);

            if (schema == null || !schema.IsValidObject)
            {
                schema = CreateSchema();
            }

            return schema;
        }

        private Schema CreateSchema()
        {
            var schemaBuilder = new SchemaBuilder(_guid);
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
            schemaBuilder.SetSchemaName(_schemaName);

            schemaBuilder.AddSimpleField(Field.Date.ToString(), typeof(string));
            schemaBuilder.AddSimpleField(Field.FilePath.ToString(), typeof(string));
            var linkElementField = schemaBuilder.AddArrayField(Field.LinkElements.ToString(), typeof(Entity));
            // Array items must be entities of the link-element storage's schema.
            linkElementField.SetSubSchemaGUID(_linkElementStorage.Guid);
            schemaBuilder.AddSimpleField(Field.CoordinateSystem.ToString(), typeof(int));

            return schemaBuilder.Finish();
        }

        /// <summary>
        /// Создает расширяемое хранилище для связевого файла.
        /// </summary>
        /// <param name="linkFile"><see cref="LinkFile"/>.</param>
        public Entity CreateEntity(LinkFile linkFile)
        {
            // Builds a new Entity. Link elements go through _linkElementStorage in the file's
            // order.
            var entity = new Entity(GetOrCreateSchema());
            var dateAndInsertPoint = CombineDateAndInsertPoint(linkFile);
            entity.Set(Field.Date.ToString(), dateAndInsertPoint);
            entity.Set(Field.FilePath.ToString(), linkFile.FilePath);

            var linkElementsEntity = linkFile.LinkElements.Select(GetLinkElementEntity).ToList();
            entity.Set(Field.LinkElements.ToString(), linkElementsEntity);
            entity.Set(Field.CoordinateSystem.ToString(), (int)linkFile.CoordinateSystem);

            return entity;
        }

        private string CombineDateAndInsertPoint(LinkFile linkFile)
        {
            var date = linkFile.LoadDate;
            // Only CenterToCenter files store the center point. All others store the bare date.
            if (!linkFile.CoordinateSystem.Equals(CoordinateSystem.CenterToCenter))
            {
                return date;
            }

            var point = linkFile.LinkFileBoundingBoxCenter;
            // For date d and center (1.5, -2, 0), the stored value is "d|1.5,-2,0".
            var insertPointPart = point.X.ToString(CultureInfo.InvariantCulture) + _coordSeparator +
                                  point.Y.ToString(CultureInfo.InvariantCulture) + _coordSeparator +
                                  point.Z.ToString(CultureInfo.InvariantCulture);
            var result = $"{date}{_separator}{insertPointPart}";
            return result;
        }

        private Entity GetLinkElementEntity(LinkElement linkElement)
        {
            return _linkElementStorage.CreateEntityFromLinkElement(linkElement);
        }

        /// <summary>
        /// Создает <see cref="LinkFile"/> из данных расширяемого хранилища.
        /// </summary>
        public LinkFile GetLinkFileFromEntity(Document doc, Entity linkFileEntity)
        {
            // Returns null for a null or invalid entity, or one written under the other version's
            // schema GUID.
            if (!IsValidEntity(linkFileEntity))
            {
                return null;
            }

            var dateAndInsertPoint = linkFileEntity.Get<string>(Field.Date.ToString());
            // insertPoint is null when the field holds no separator or nothing after it.
            var (date, insertPoint) = SplitDateAndInsertPoint(dateAndInsertPoint);

            var path = linkFileEntity.Get<string>(Field.FilePath.ToString());
            // Link elements that cannot be restored come back as null and are left out, so the
            // file may have fewer elements than were stored.
            var linkElements = linkFileEntity
                .Get<IList<Entity>>(Field.LinkElements.ToString())
                .Select(s => CreateLinkElementFromEntity(doc, s))
                .Where(x => x != null)
                .ToList();
            var coordinateSystem = (CoordinateSystem)linkFileEntity.Get<int>(Field.CoordinateSystem.ToString());
            // The date, coordinate system and center point are set after construction. For
            // non-CenterToCenter files, SetCenterPoint receives null.
            var result = new LinkFile(linkElements, path);
            result.SetLoadDate(date);
            result.SetCoordinateSystem(coordinateSystem);
            result.SetCenterPoint(insertPoint);

            return result;
        }

        /// <summary>
        /// Blank pieces are dropped, and only the first two pieces are used. An empty field gives
        /// an empty date and no point, and a bare date gives that date with no point.
        /// </summary>
        private (string date, XYZ insertPoint) SplitDateAndInsertPoint(string dateAndInsertPoint)
        {
            var indexes = AllIndexesOf(dateAndInsertPoint, _separator);
            var parts = GetParts(dateAndInsertPoint, indexes, _separator.Length);

            if (parts.Length == 0)
                return (string.Empty, null);
            if (parts.Length == 1)
                return (parts[0], null);

            // Expects at least three comma-separated numbers in invariant format, as
            // CombineDateAndInsertPoint writes them.
            var xyzPart = parts[1].Split(_coordSeparator).ToList();
            var x = double.Parse(xyzPart[0], CultureInfo.InvariantCulture);
            var y = double.Parse(xyzPart[1], CultureInfo.InvariantCulture);
            var z = double.Parse(xyzPart[2], CultureInfo.InvariantCulture);

            var xyz = new XYZ(x, y, z);
            var result = (parts[0], xyz);
            return result;
        }

        /// <summary>
        /// Cuts the string at each separator position and at the end, and drops blank pieces. For
        /// "d|1,2,3" with index 1, it yields "d" and "1,2,3".
        /// </summary>
        private string[] GetParts(string type, List<int> indexes, int separatorLength)
        {
            var list = new List<string>();

            var startIndex = 0;
            var allIndexes = indexes.Append(type.Length);
            foreach (var index in allIndexes.ToList())
            {
                var length = index - startIndex;
                var subType = length > 0 ? type.Substring(startIndex, length) : string.Empty;
                if (!string.IsNullOrWhiteSpace(subType))
                {
                    list.Add(subType);
                }

                // Advances past the segment and the separator even when the segment was skipped,
                // so later cuts stay aligned.
                startIndex += subType.Length + separatorLength;
            }

            return list.ToArray();
        }

        /// <summary>
        /// Returns the positions of non-overlapping matches, for example 1 for "|" in "d|1,2,3". An
        /// empty search value gives no positions.
        /// </summary>
        private List<int> AllIndexesOf(string str, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return new List<int>();
            }

            var indexes = new List<int>();
            for (var index = 0; ; index += value.Length)
            {
                index = str.IndexOf(value, index);
                if (index == -1)
                    return indexes;
                indexes.Add(index);
            }
        }

        private LinkElement CreateLinkElementFromEntity(Document doc, Entity linkElementEntity)
        {
            return _linkElementStorage.CreateLinkElementFromEntity(doc, linkElementEntity);
        }

        private bool IsValidEntity(Entity entity)
        {
            if (entity == null || !entity.IsValid() || !entity.IsValidObject)
            {
                return false;
            }

            return entity.SchemaGUID.Equals(Guid);
        }
    }
}
