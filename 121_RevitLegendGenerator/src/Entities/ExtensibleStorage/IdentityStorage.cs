/*
 * Marks Revit elements with a stored ElementId through extensible storage. IdentityStorage
 * registers a public schema with one ElementId field under a fixed GUID, building it on first use
 * in a session, and then writes, reads or tests for that entity on elements. ForStorageUpdate2024
 * reports the pair of old and 2024 schema GUIDs to an external storage manager.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace RevitLegendGenerator.Entities.ExtensibleStorage
{
	[ObsoleteStoragesManager.Attributes.GuidUpdaterFor24RevitAttribute]
	public class ForStorageUpdate2024 : ObsoleteStoragesManager.Interfaces.IGuidUpdaterFor24Revit
	{
		public System.Collections.Generic.List<System.ValueTuple<System.Guid, System.Guid>> GetGuidsForAllStorages()
		{
			return new System.Collections.Generic.List<System.ValueTuple<System.Guid, System.Guid>>
			{
				new System.ValueTuple<System.Guid, System.Guid>(IdentityStorage.Guid, IdentityStorage.Guid_2024)
			};
		}
	}
}

namespace RevitLegendGenerator.Entities.ExtensibleStorage
{
	public class IdentityStorage : IIdentityStorage
	{
		private static Guid _guid2024 = new Guid("3e4ce5c2-f806-422c-8fbf-5ecc83ac0b1f");
		public static Guid Guid_2024
		{
			get
			{
				return _guid2024;
			}
		}

		private static Guid _guid = new Guid("a0823ad9-91ef-431b-8067-1ff67a5174bf");
		public static Guid Guid
		{
			get
			{
				return _guid;
			}
		}

		private Schema _schema;

		/// <summary>
		/// Schema.Lookup runs on every call, and the schema is built only when the GUID is not yet
		/// registered in the session. Save and Get call this first so that the schema field is set
		/// before they use it.
		/// </summary>
		private Schema GetSchema()
		{
			_schema = Schema.Lookup(_guid);

			if (_schema == null || !_schema.IsValidObject)
			{
				BuildSchema();
			}

			return _schema;
		}

		private void BuildSchema()
		{
			SchemaBuilder builder = new SchemaBuilder(_guid);
			builder.SetReadAccessLevel(AccessLevel.Public);
			builder.SetWriteAccessLevel(AccessLevel.Public);
			builder.SetSchemaName("IdentityStorage");
			builder.AddSimpleField("ElementId", typeof(ElementId));
			_schema = builder.Finish();
		}

		/// <summary>
		/// SetEntity replaces any earlier entity of this schema on the element, and it needs an
		/// open transaction.
		/// </summary>
		public void Save(Element elem, ElementId elemId)
		{
			GetSchema();
			Entity entity = new Entity(_schema);
			entity.Set<ElementId>("ElementId", elemId);
			elem.SetEntity(entity);
		}

		/// <summary>
		/// An element without a valid entity of this schema yields InvalidElementId instead of
		/// throwing.
		/// </summary>
		public ElementId Get(Element elem)
		{
			GetSchema();
			Entity entity = elem.GetEntity(_schema);
			if (!IsValid(entity))
			{
				return ElementId.InvalidElementId;
			}

			return entity.Get<ElementId>("ElementId");
		}

		private bool IsValid(Entity entity)
		{
			return entity != null && entity.IsValidObject && entity.IsValid() && entity.Schema != null;
		}

		/// <summary>
		/// Unlike Save and Get, this method never builds the schema; when Lookup finds nothing for
		/// the GUID, the answer is false.
		/// </summary>
		public bool IsMarked(Element elem)
		{
			var guid = _guid;
			var schema = Schema.Lookup(guid);
			if (schema == null || !schema.IsValidObject || schema.GUID.Equals(Guid.Empty))
				return false;
			return new ExtensibleStorageFilter(guid).PassesFilter(elem);
		}
	}
}
