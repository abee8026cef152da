// Stand-in for the host (Revit API): passes the elements that hold data of one schema; stand-in elements hold none.

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class ExtensibleStorageFilter : ElementFilter
    {
        public ExtensibleStorageFilter(System.Guid schemaGuid)
        {
            SchemaGuid = schemaGuid;
        }

        protected override bool Passes(Element element) => false;

        public System.Guid SchemaGuid { get; }
    }
}
