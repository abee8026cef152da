/*
 * Marks elements with a field-less extensible-storage entity of one fixed schema and recognizes
 * marked elements with a filter on that schema's GUID. The schema is looked up, or built with
 * public read and write access, the first time an element is marked.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ExtensibleStorageHandler : ElementFilterSource
{
    private readonly ElementFilter myFilter;
    private readonly Guid mySchemaGuid = Guid.Parse("4CF20812-DC96-4078-873D-E670CB162FD1");

    public ExtensibleStorageHandler()
    {
        // The filter needs only the GUID, so it works before the schema exists in the session.
        myFilter = new ExtensibleStorageFilter(GetSchemaGuid());
    }

    public Guid GetSchemaGuid()
    {
        return mySchemaGuid;
    }

    private Schema GetSchema()
    {
        Schema schema = Schema.Lookup(mySchemaGuid);
        // A missing or invalid schema is built again under the same GUID.
        if (schema == null || !schema.IsValidObject)
        {
            schema = CreateSchema();
        }

        return schema;
    }

    private Schema CreateSchema()
    {
        SchemaBuilder schemaBuilder = new SchemaBuilder(mySchemaGuid);

        schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
        schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
        schemaBuilder.SetSchemaName("TransformedAvvToposolidElements");

        Schema schema = schemaBuilder.Finish();

        return schema;
    }

    public void AttachEntity(Element element)
    {
        Entity entity = new Entity(GetSchema());
        // The entity has no fields, so its presence alone is the mark. As with any document
        // change, this needs an open transaction.
        element.SetEntity(entity);
    }

    public bool IsIdentified(Element element)
    {
        return myFilter.PassesFilter(element);
    }
}
