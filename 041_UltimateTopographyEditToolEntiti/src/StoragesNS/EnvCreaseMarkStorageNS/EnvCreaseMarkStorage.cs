/*
 * Tags an element with one environment crease, stored as a JSON string in an extensible storage
 * entity, and reads it back. Mark copies the crease line's two end points and its id into a
 * private DTO, serialises it and writes it to the schema's single string field. GetCrease parses
 * that string and builds a new EnvCrease tied to the element's document and id. IsMarked only
 * checks, through a filter on the same GUID, whether such an entity is present.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Newtonsoft.Json;
using System;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;

namespace UltimateTopographyEditTool.Entities.StoragesNS.EnvCreaseMarkStorageNS;

internal class EnvCreaseMarkStorage : IEnvCreaseMarkStorage
{
    private readonly ExtensibleStorageFilter _filter;
    private readonly Guid _guid = new Guid("4DDEBF52-3E9F-4C02-9897-BFFC5C928351");

    public EnvCreaseMarkStorage()
    {
        _filter = new ExtensibleStorageFilter(_guid);
    }

    public void Mark(Element element, EnvCrease envCrease)
    {
        var entity = new Entity(GetOrCreateSchema());
        var envCreaseDto = new EnvCreaseDTO(envCrease).Serialise();

        entity.Set(Field.StringField.ToString(), envCreaseDto);
        element.SetEntity(entity);
    }

    private Schema GetOrCreateSchema()
    {
        var schema = Schema.Lookup(_guid);

        // A schema that was found but is no longer a valid object is rebuilt as well, not just a
        // missing one.
        if (schema is null || !schema.IsValidObject)
        {
            schema = CreateSchema();
        }

        return schema;
    }

    private Schema CreateSchema()
    {
        SchemaBuilder schemaBuilder = new(_guid);
        schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
        schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);

        schemaBuilder.SetSchemaName(nameof(UltimateTopographyEditTool));
        schemaBuilder.AddSimpleField(Field.StringField.ToString(), typeof(string));

        return schemaBuilder.Finish();
    }

    public bool IsMarked(Element element)
    {
        // A null element counts as unmarked and never reaches the filter.
        if (element is null) return false;

        return _filter.PassesFilter(element);
    }

    public EnvCrease? GetCrease(Element element)
    {
        var schema = GetOrCreateSchema();
        var entity = element.GetEntity(schema);

        // Returns null when the element has no valid entity of this schema.
        if (!IsEntityValid(entity)) return null;

        var serialisedData = entity.Get<string>(Field.StringField.ToString());
        var envCrease = EnvCreaseDTO.GetFromData(serialisedData);

        // The crease id comes from the stored JSON, while the document and the last id come from
        // the element being read.
        return new EnvCrease(element.Document, envCrease.GetFirstPoint(), envCrease.GetSecondPoint(), envCrease.Id, element.Id);
    }

    private bool IsEntityValid(Entity entity)
        => entity is not null && entity.IsValidObject && entity.IsValid() && entity.Schema is not null;

    private enum Field
    {
        StringField
    }

    /// <summary>
    /// Holds both end points as six plain doubles plus the id, so the JSON contains only primitive
    /// values. The parameterless constructor lets the deserializer create it.
    /// </summary>
    private class EnvCreaseDTO
    {
        public EnvCreaseDTO() { }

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

        public double FirstPointX { get; set; }
        public double FirstPointY { get; set; }
        public double FirstPointZ { get; set; }
        public double SecondPointX { get; set; }
        public double SecondPointY { get; set; }
        public double SecondPointZ { get; set; }
        public int Id { get; set; }

        public string Serialise()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Reads JSON produced by Serialise; the property names must stay in step with it for the
        /// points and id to round-trip.
        /// </summary>
        public static EnvCreaseDTO? GetFromData(string data)
        {
            return JsonConvert.DeserializeObject<EnvCreaseDTO>(data);
        }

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
