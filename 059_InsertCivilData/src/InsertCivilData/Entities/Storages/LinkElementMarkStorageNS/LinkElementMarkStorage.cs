/*
 * Tags Revit elements with an extensible-storage entity that records the element's own id, under a
 * schema identified by a fixed GUID. The schema is looked up each time and built only when it is
 * absent or invalid.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using InsertCivilData.Common;
using System;

namespace InsertCivilData.Entities.Storages.LinkElementMarkStorageNS
{
    internal class LinkElementMarkStorage : ILinkElementMarkStorage
    {
        private enum Field
        {
            ElemId
        }

        private readonly Guid _guid = new(Constants.GuidString);

        #region Initialization
        public LinkElementMarkStorage()
        {

        }
        #endregion

        public Guid Guid
        { get { return _guid; } }

        private Schema GetOrCreateSchema()
        {
            // Lookup returns null when no schema with this GUID exists in the session, which leads
            // to building a new one.
            var schema = Schema.Lookup(_guid);
            var isSchemaNotValid = schema is null || !schema.IsValidObject;
            if (isSchemaNotValid)
            {
                schema = CreateSchema();
            }

            return schema!;
        }

        private Schema CreateSchema()
        {
            SchemaBuilder sb = new(_guid);

            // Public read and write access lets any add-in read or overwrite the stored field.
            _ = sb.SetReadAccessLevel(AccessLevel.Public);
            _ = sb.SetWriteAccessLevel(AccessLevel.Public);
            _ = sb.SetSchemaName(Constants.SchemaName);

            _ = sb.AddSimpleField(Constants.ElementIdName, typeof(ElementId));

            var schema = sb.Finish();

            return schema;
        }

        /// <summary>
        /// Writing an entity changes the element, so the caller must have a transaction open; the
        /// stored value is the element's own id at the time of marking.
        /// </summary>
        public void Mark(Element elem)
        {
            var schema = GetOrCreateSchema();  
            var entity = new Entity(schema);
            entity.Set(Constants.ElementIdName, elem.Id);

            elem.SetEntity(entity);
        }
    }
}
