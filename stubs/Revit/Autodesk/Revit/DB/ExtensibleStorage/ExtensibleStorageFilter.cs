// Stand-in for the host (Revit API): passes the elements that hold data of a schema.
using System;
namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class ExtensibleStorageFilter : ElementFilter
    {
        private readonly Guid _schemaGuid;
        public ExtensibleStorageFilter(Guid schemaGuid)
        {
            _schemaGuid = schemaGuid;
        }
        protected override bool Passes(Element element)
        {
            var schema = Schema.Lookup(_schemaGuid);
            return schema != null && element.GetEntity(schema).Schema != null;
        }
    }
}
