/*
 * Converts a LinkFile and its link elements to and from a Revit extensible-storage Entity.
 * CreateEntity writes the date, the file path, the coordinate system and one nested entity per
 * link element built by the injected link-element storage. For CenterToCenter files the
 * bounding-box center is appended to the date. GetLinkFileFromEntity reverses this and rebuilds
 * the LinkFile through its setters. The schema GUID and name are fixed in the constructor from the
 * host version, and the LinkElements field takes the link-element storage's GUID as its
 * sub-schema.
 */
namespace InsertCivilData.Entities.LinkFileManagerNS.Storages.LinkFileStorageNS
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using Autodesk.Revit.DB;
	using Autodesk.Revit.DB.ExtensibleStorage;
	using InsertCivilData.Common;
	using InsertCivilData.Entities.LinkFileManagerNS.Storages.LinkElementStorageNS;
	using InsertCivilData.Entities.MainViewItemNS;
	using InsertCivilData.Entities.VersionCheckerNS;

	internal class LinkFileStorage : ILinkFileStorage
	{
		private readonly ILinkElementStorage _linkElementStorage;

		private const string BaseName = "LinkFileStorage";
		private readonly Guid _guid;
		private readonly Guid _guid2024 = new("E20ECC51-194C-4442-B094-3DD5F7A1A1DA");
		private readonly Guid _guid2023 = new("D9A3EFC4-012E-4E9C-A2FE-6BCD3D170DA6");
		private readonly string _schemaName;
		private string _separator = "^!";
		/// <summary>
		/// Separates X, Y and Z of the stored center point inside the Date field.
		/// </summary>
		private char _coordSeparator = ',';

		public LinkFileStorage(
			ILinkElementStorage linkElementStorage,
			IVersionChecker versionChecker)
		{
			_linkElementStorage = linkElementStorage;
			int? version = versionChecker.GetVersion();
			// Versions above 2023 pick the 2024 GUID and the name LinkFileStorage2024; null, or
			// 2023 and below, pick the 2023 GUID and LinkFileStorage.
			_guid = GetGuid(version);
			_schemaName = GetSchemaName(version);
		}

		public Guid Guid => _guid;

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
			// Reuses a registered schema and builds one only when none is found or the found one
			// is invalid.
			Schema schema = Schema.Lookup(_guid);
			if (schema == null ||
				!schema.IsValidObject)
			{
				schema = CreateSchema();
			}

			return schema;
		}

		private Schema CreateSchema()
		{
			SchemaBuilder schemaBuilder = new(_guid);
			schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
			schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
			schemaBuilder.SetSchemaName(_schemaName);
			// Field names are the Field member names, so renaming a member stops entities saved
			// earlier from exposing that value.
			schemaBuilder.AddSimpleField(Field.Date.ToString(), typeof(string));
			schemaBuilder.AddSimpleField(Field.FilePath.ToString(), typeof(string));
			schemaBuilder.AddArrayField(Field.LinkElements.ToString(), typeof(Entity))
				.SetSubSchemaGUID(_linkElementStorage.Guid);
			schemaBuilder.AddSimpleField(Field.CoordinateSystem.ToString(), typeof(int));
			return schemaBuilder.Finish();
		}

		public Entity CreateEntity(LinkFile linkFile)
		{
			Entity entity = new(GetOrCreateSchema());
			// The Date field may carry the insert point as well; see CombineDateAndInsertPoint.
			string dateAndInsertPoint = CombineDateAndInsertPoint(linkFile);
			entity.Set(Field.Date.ToString(), dateAndInsertPoint);
			entity.Set(Field.FilePath.ToString(), linkFile.FilePath);
			IList<Entity> linkElements = linkFile.LinkElements
				.Select(GetLinkElementEntity)
				.ToList();
			entity.Set(Field.LinkElements.ToString(), linkElements);
			entity.Set(Field.CoordinateSystem.ToString(), (int)linkFile.CoordinateSystem);
			return entity;
		}

		/// <summary>
		/// Only CenterToCenter files append the center. Coordinates are written with the invariant
		/// culture, so the decimal mark is always a dot and never clashes with the comma between
		/// coordinates. For example, date d and center (1.5, 2, 0) give d^!1.5,2,0.
		/// </summary>
		private string CombineDateAndInsertPoint(LinkFile linkFile)
		{
			string date = linkFile.LoadDate;
			if (!linkFile.CoordinateSystem
				.Equals(CoordinateSystem
					.CenterToCenter))
			{
				return date;
			}

			XYZ insertPoint = linkFile.LinkFileBoundingBoxCenter;
			string point = insertPoint.X
				.ToString(CultureInfo.InvariantCulture)
						   + _coordSeparator
						   + insertPoint.Y
						   .ToString(CultureInfo.InvariantCulture)
						   + _coordSeparator
						   + insertPoint.Z
						   .ToString(CultureInfo.InvariantCulture);
			string result = date + _separator + point;
			return result;
		}

		private Entity GetLinkElementEntity(LinkElement linkElement)
		{
			Entity entity = _linkElementStorage.CreateEntityFromLinkElement(linkElement);
			return entity;
		}

		public LinkFile? GetLinkFileFromEntity(
			Document doc,
			Entity linkFileEntity)
		{
			// Null, invalid or differently versioned entities give null.
			if (!IsValidEntity(linkFileEntity))
			{
				return null;
			}

			string loadDate = linkFileEntity.Get<string>(Field.Date.ToString());
			(string loadDate, XYZ insertPoint) spilt = SplitDateAndInsertPoint(loadDate);
			string date = spilt.loadDate;
			XYZ centerPoint = spilt.insertPoint;
			string filePath = linkFileEntity.Get<string>(Field.FilePath.ToString());

			// Link elements that cannot be read come back null and are dropped.
			List<LinkElement> linkElements = linkFileEntity
				.Get<IList<Entity>>(Field.LinkElements.ToString())
				.Select(s => CreateLinkElementFromEntity(doc, s))
				.Where(x => x != null)
				.ToList();
			CoordinateSystem coordinateSystem =
				(CoordinateSystem)linkFileEntity.Get<int>(Field.CoordinateSystem.ToString());
			LinkFile linkFile = new(linkElements, filePath);
			linkFile.SetLoadDate(date);
			linkFile.SetCoordinateSystem(coordinateSystem);
			// The center point is null when the stored date has no point part.
			linkFile.SetCenterPoint(centerPoint);
			return linkFile;
		}

		/// <summary>
		/// With no non-empty parts this returns an empty date and no point, and with one part just
		/// the date. With two or more, the second part is read as X,Y,Z. That part must hold three
		/// invariant-culture numbers, or double.Parse and the indexing throw.
		/// </summary>
		private (string loadDate, XYZ insertPoint) SplitDateAndInsertPoint(string dateAndInsertPoint)
		{
			List<int> indexes = AllIndexesOf(dateAndInsertPoint, _separator);
			string[] parts = GetParts(dateAndInsertPoint, indexes, _separator.Length);
			if (parts.Length == 0)
			{
				return (string.Empty, null);
			}

			if (parts.Length == 1)
			{
				return (parts[0], null);
			}

			List<string> pointValues = parts[1].Split(_coordSeparator).ToList();
			double x = double.Parse(pointValues[0], CultureInfo.InvariantCulture);
			double y = double.Parse(pointValues[1], CultureInfo.InvariantCulture);
			double z = double.Parse(pointValues[2], CultureInfo.InvariantCulture);
			return (parts[0], new XYZ(x, y, z));
		}

		/// <summary>
		/// Cuts the string at each separator index and skips empty or whitespace-only pieces,
		/// advancing past each piece and its separator.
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

				prevIndex = prevIndex + part.Length + separatorLength;
			}

			return parts.ToArray();
		}

		/// <summary>
		/// Returns the starts of non-overlapping matches from left to right; a null or empty
		/// separator gives none.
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

				index += value.Length;
			}
		}

		private LinkElement? CreateLinkElementFromEntity(
			Document doc,
			Entity linkElementEntity)
		{
			return _linkElementStorage.CreateLinkElementFromEntity(doc, linkElementEntity);
		}

		/// <summary>
		/// Accepts only live entities whose schema GUID is this instance's version-based GUID.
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

		private enum Field
		{
			FilePath,
			Date,
			LinkElements,
			CoordinateSystem,
		}
	}
}
