/*
 * Stores a list of lines on a Revit element through extensible storage. Each line is flattened
 * into its two end points in one XYZ array field, and lines are rebuilt from consecutive point
 * pairs when read. The schema is found by a GUID constant and built when it is first needed. A
 * filter on the same GUID lets reads return an empty list at once for elements without data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using UltimateTopographyEditTool.Common.ConstNS;
using UltimateTopographyEditTool.GlobalNS;

namespace UltimateTopographyEditTool.Entities.StoragesNS.CreaseInTopoElemStorageNS
{
    
    public class AdditionalCreasesStorage : IAdditionalCreasesStorage
    {
        private readonly ExtensibleStorageFilter extensibleStorageFilter;

        public AdditionalCreasesStorage()
        {
            // The filter is built once for each instance and reused by CheckElementForSchemaExist.
            extensibleStorageFilter = new ExtensibleStorageFilter(GetGuid());
        }

        private Guid GetGuid()
        {
            return new Guid(Const.ADDITIONAL_CREASES_STORAGE_GUID);
        }

        //////////////////////////      SAVE      ////////////////////////////
        public void Save(Element element, IList<Line> lines)
        {
            // SetEntity replaces any entity of this schema already on the element. Because it
            // changes the document, Revit requires an open transaction.
            Entity entity = new Entity(GetSchema());
            
            IList<XYZ> additionalCreasesData = GetAdditionalCreasePoints(lines);

            // Feet match Revit's internal length unit. The unit must suit the field's Length spec.
            entity.Set(Const.ADDITIONAL_CREASES_FIELDNAME, additionalCreasesData, UnitTypeId.Feet);

            element.SetEntity(entity);
        }

        private IList<XYZ> GetAdditionalCreasePoints(IList<Line> l)
        {
            // Points are kept in order start, end. Three lines give six points, and an empty list
            // gives an empty array.
            var res = l.SelectMany(line => new List<XYZ>() { line.GetEndPoint(0), line.GetEndPoint(1) }).ToList();
            return res;
        }

        private Schema GetSchema()
        {
            var schema = Schema.Lookup(GetGuid());

            // Lookup returns null when the schema is not yet registered in the session, so the
            // schema is built then.
            if (schema == null || !schema.IsValidObject)
            {
                schema = BuildSchema();
            }

            return schema;
        }

        private Schema BuildSchema()
        {
            SchemaBuilder schemaBuilder = new SchemaBuilder(GetGuid());
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public).SetWriteAccessLevel(AccessLevel.Public);
            schemaBuilder.SetSchemaName(Const.ADDIIONAL_CREASES_SCHEMA_NAME);

            FieldBuilder afb = schemaBuilder.AddArrayField(Const.ADDITIONAL_CREASES_FIELDNAME, typeof(XYZ));
            // The Length spec allows the field to be read and written with a length unit such as
            // feet.
            afb.SetSpec(SpecTypeId.Length);

            return schemaBuilder.Finish();
        }



        //////////////////////////      GET      ////////////////////////////
        public IList<Line> GetAdditionalCreases(Element element)
        {
            if (!CheckElementForSchemaExist(element))
                return new List<Line>();

            var schema = GetSchema();

            var entity = element.GetEntity(schema);

            if (!CheckEntity(entity))
                return new List<Line>();

            // Reads with the same unit used in Save, so values come back unchanged.
            IList<XYZ> additionalCreasesData = entity.Get<IList<XYZ>>(Const.ADDITIONAL_CREASES_FIELDNAME, UnitTypeId.Feet);

            return GenerateLinesFromByPointsStorage(additionalCreasesData);
        }

        private IList<Line> GenerateLinesFromByPointsStorage(IList<XYZ> m)
        {
            List<Line> res = new List<Line>();

            // Pairs are taken at indices 0–1, 2–3 and so on. With five points, point 4 has no
            // partner and is skipped.
            for (int i = 0; i < m.Count - 1; i += 2)
            {
                XYZ start = m[i];
                XYZ end = m[i + 1];
                
                // Very short pairs are skipped rather than passed to Line.CreateBound, which can
                // reject points that are too close.
                if (start.DistanceTo(end) < 0.0032808398950131233)
                    continue;
                
                res.Add(Line.CreateBound(start, end));
            }

            return res;
        }

        private bool CheckEntity(Entity entity)
        {
            // An entity counts only when it exists, is still a valid object, holds data and has a
            // schema.
            return !(entity == null || !entity.IsValidObject || !entity.IsValid() || entity.Schema == null);
        }

        private bool CheckElementForSchemaExist(Element element)
        {
            return extensibleStorageFilter.PassesFilter(element);
        }
    }
}
