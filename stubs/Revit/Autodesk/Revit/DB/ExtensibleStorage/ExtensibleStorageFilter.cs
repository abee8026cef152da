// Stand-in for the host (Revit API): passes the elements that hold data of one schema.
using System;
using System.Linq;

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
