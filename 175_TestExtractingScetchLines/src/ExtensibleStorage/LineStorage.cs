/*
 * Links Revit curve elements to a topo element by saving the topo's UniqueId string in an
 * extensible-storage entity on each curve, and reads that link back. The static _schema field
 * holds the schema, which is found by a fixed GUID and built when absent. It is shared by every
 * method here. SetTopo writes the link. GetTopo resolves the stored id through the curve's own
 * document. The list overload of GetTopo returns each linked element once, wrapped by
 * TopoElementFactory.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Collections.Generic;
using System.Linq;
using TestExtractingScetchLines.Common;
using TestExtractingScetchLines.Common.TopoElementNS;

namespace TestExtractingScetchLines.ExtensibleStorage
{
    internal class LineStorage
    {
        private static Schema _schema;

        public static Schema GetSchema()
        {
            // The cache is replaced on every call, so a schema object that is no longer valid is
            // not handed back.
            _schema = Schema.Lookup(new Guid(Data.LineStorageGuid));
            if (_schema == null || !_schema.IsValidObject) CreateSchema();

            return _schema;
        }

        private static void CreateSchema()
        {
            var schemaBuilder = new SchemaBuilder(new Guid(Data.LineStorageGuid));
            // allow anyone to read the object
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);

            // create the Schema name
            schemaBuilder.SetSchemaName("LineStorage");

            // create a field to store entity
            schemaBuilder.AddSimpleField("TopoElementID", typeof(string));
            // Finish registers the schema under the GUID, so later Lookup calls find it instead of
            // building it again.
            _schema = schemaBuilder.Finish();
        }

        public static void SetTopo(CurveElement curveElement, Element topo)
        {
            // Uses the cached schema without a lookup. When none is cached or the cached one is
            // invalid, the registered schema is looked up and one is built only if none exists.
            if (_schema == null || !_schema.IsValidObject)
            {
                GetSchema();
            }
            // This entity holds only the id field. Setting it on the curve replaces any earlier
            // link of this schema.
            var entity = new Entity(_schema);

            entity.Set("TopoElementID", topo.UniqueId);
            curveElement.SetEntity(entity);
        }

        public static void SetTopo(List<CurveElement> curveElementList, Element topo)
        {
            // Each curve gets its own entity pointing at the same topo.
            curveElementList.ForEach(x=>SetTopo(x, topo));
        }

        public static Element GetTopo(CurveElement curveElement)
        {
            _schema = LineStorage.GetSchema();
            var entity = curveElement.GetEntity(_schema);
            // A curve that never had this schema's entity yields an entity with no schema, and
            // this returns null.
            if (entity == null || !entity.IsValidObject || entity.Schema == null) return null;
            var id = entity.Get<string>("TopoElementID");
            return curveElement.Document.GetElement(id);
        }

        public static List<TopoElement> GetTopo(List<CurveElement> curveElementList)
        {
            var factory = new TopoElementFactory();
            // Example: from curves A, B and C, where A and B point to topo T and C has no link, C
            // drops out as null. T is kept once by ElementComparer and passed to the factory.
            // Elements the factory maps to null are removed too.
            return curveElementList.Select(GetTopo)
                .Where(x => x != null)
                .Distinct(new Common.ElementComparer())
                .Select(s=>factory.Get(s))
                .Where(x=>x != null)
                .ToList();
        }
    }
}
