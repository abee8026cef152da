// Stand-in for the host (Revit API): passes the elements that carry an entity of one schema.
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

        protected override bool Passes(Element element) => element.GetEntitySchemaGuids().Contains(_schemaGuid);
    }
}
