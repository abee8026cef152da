// Stand-in for the host (Revit API): passes the elements that carry an entity of one schema.
using System;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class ExtensibleStorageFilter : ElementFilter
    {
        public ExtensibleStorageFilter(Guid schemaGuid)
        {
            SchemaGuid = schemaGuid;
        }

        protected override bool Passes(Element element) => element.GetEntitySchemaGuids().Contains(SchemaGuid);

        public Guid SchemaGuid { get; }
    }
}
