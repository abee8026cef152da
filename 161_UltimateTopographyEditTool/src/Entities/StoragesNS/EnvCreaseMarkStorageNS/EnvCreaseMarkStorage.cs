/*
 * Saves an EnvCrease on an element as a JSON string in an extensible storage entity with one
 * field, and rebuilds it later. Mark copies the crease line's two endpoints and its id into a
 * private DTO, serialises it with Newtonsoft.Json and writes the string. GetCrease reads the
 * string back and deserialises it. It builds a new EnvCrease from the element's document, both
 * points, the stored id and the host element's own id. IsMarked only checks for the schema's GUID
 * through a filter.
 */
using System;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;

namespace UltimateTopographyEditTool.Entities.StoragesNS.EnvCreaseMarkStorageNS
{
    internal class EnvCreaseMarkStorage : IEnvCreaseMarkStorage
    {
        private readonly ExtensibleStorageFilter _filter;
        private readonly Guid _guid = new Guid("2AC314D8-0981-4D3B-A8C3-C0232C4220DE");
        private enum Field
        {
            StringField
        }

        public EnvCreaseMarkStorage()
        {
            _filter = new ExtensibleStorageFilter(_guid);
        }

        public void Mark(Element element, EnvCrease envCrease)
        {
            var schema = GetOrCreateSchema();

            var entity = new Entity(schema);

            var dtoString = new EnvCreaseDTO(envCrease).Serialise();

            entity.Set(Field.StringField.ToString(), dtoString);

            element.SetEntity(entity);
        }

        private Schema GetOrCreateSchema()
        {
            var schema = Schema.Lookup(_guid);

            // A schema that is found but no longer a valid object is rebuilt under the same GUID.
            if (schema == null || !schema.IsValidObject)
            {
                schema = CreateSchema();
            }

            return schema;
        }

        private Schema CreateSchema()
        {
            var schemaBuilder = new SchemaBuilder(_guid);

            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);

            schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);

            schemaBuilder.SetSchemaName("EnvCreaseMarkStorage");

            schemaBuilder.AddSimpleField(Field.StringField.ToString(), typeof(string));

            return schemaBuilder.Finish();
        }

        public bool IsMarked(Element element)
        {
            // A null element counts as unmarked and never reaches the filter.
            if (element == null)
            {
                return false;
            }

            return _filter.PassesFilter(element);
        }

        public EnvCrease GetCrease(Element element)
        {
            var schema = GetOrCreateSchema();

            var entity = element.GetEntity(schema);

            // An element with no entity of this schema returns null, so callers must check the
            // result.
            if (!IsEntityValid(entity))
            {
                return null;
            }

            var dtoString = entity.Get<string>(Field.StringField.ToString());

            var envCreaseDTO = EnvCreaseDTO.GetFromData(dtoString);

            // Only the crease id comes from the JSON. The element id always comes from the element
            // that holds the entity.
            return new EnvCrease(element.Document, envCreaseDTO.GetFirstPoint(), envCreaseDTO.GetSecondPoint(),
                                 envCreaseDTO.Id, element.Id);
        }

        private bool IsEntityValid(Entity entity)
        {
            return entity != null && entity.IsValidObject && entity.IsValid() && entity.Schema != null;
        }

        /// <summary>
        /// Flat double and int properties keep the JSON to plain numbers. The empty constructor
        /// lets JsonConvert create an instance when deserialising.
        /// </summary>
        private class EnvCreaseDTO
        {
            public double FirstPointX { get; set; }
            public double FirstPointY { get; set; }
            public double FirstPointZ { get; set; }
            public double SecondPointX { get; set; }
            public double SecondPointY { get; set; }
            public double SecondPointZ { get; set; }
            public int Id { get; set; }

            public EnvCreaseDTO()
            {
            }

            public EnvCreaseDTO(EnvCrease envCrease)
            {
                var firstPoint = envCrease.Line.GetEndPoint(0);

                var secondPoint = envCrease.Line.GetEndPoint(1);

                FirstPointX = firstPoint.X;

                FirstPointY = firstPoint.Y;

                FirstPointZ = firstPoint.Z;

                SecondPointX = secondPoint.X;

                SecondPointY = secondPoint.Y;

                SecondPointZ = secondPoint.Z;

                Id = envCrease.Id.Value;
            }

            public string Serialise()
            {
                return Newtonsoft.Json.JsonConvert.SerializeObject(this);
            }

            public static EnvCreaseDTO GetFromData(string data)
            {
                return Newtonsoft.Json.JsonConvert.DeserializeObject<EnvCreaseDTO>(data);
            }

            /// <summary>
            /// Points come back exactly as written, with no coordinate system transform applied.
            /// </summary>
            public XYZ GetFirstPoint()
            {
                return new XYZ(FirstPointX, FirstPointY, FirstPointZ);
            }

            public XYZ GetSecondPoint()
            {
                return new XYZ(SecondPointX, SecondPointY, SecondPointZ);
            }
        }
    }
}
