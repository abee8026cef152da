using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace MeshProcessing.Entities.TopoElementsNS
{
    public class MarkStorage
    {
        private readonly Guid _storageGuid = new Guid("9A91E922-E42A-492D-BDEB-C6955EEC04B0");
        public MarkStorage() { _filter = new ExtensibleStorageFilter(Guid); }

        public Guid Guid => _storageGuid;
        
        #region Service
        private Schema GetSchema()
        {
            var schema = Schema.Lookup(_storageGuid);
            return schema is not null && schema.IsValidObject ? schema : CreateSchema();
        }

        private Schema CreateSchema()
        {
            var builder = new SchemaBuilder(_storageGuid);
            builder.SetReadAccessLevel(AccessLevel.Public);
            builder.SetWriteAccessLevel(AccessLevel.Public);
            builder.SetSchemaName("TOP_DATA_SCHEMA");
            return builder.Finish();
        }
        #endregion

        public void Set(Element elem)
        {
            var entity = new Entity(GetSchema());
#if REVIT_2023 || REVIT_2024
            elem.SetEntity(in entity);
#else
            elem.SetEntity(entity);
#endif
            
        }

        public bool IsMarked(Element elem) => _filter.PassesFilter(elem);
        private readonly ExtensibleStorageFilter _filter;
    }
}
