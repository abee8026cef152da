/*
 * Tags elements with an empty extensible-storage entity under one fixed schema GUID and tests
 * elements for that tag. The schema is looked up on demand and created if it is missing or
 * invalid, so AttachEntity works even where the schema was never registered. Filter and
 * CreateFilter use Revit's ExtensibleStorageFilter on the same GUID.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

sealed class SchemaEntityFilter : ElementFilterFactory
{
    private readonly ExtensibleStorageFilter filter;
    private readonly Guid guid= new Guid("40F84E1B-03CD-47D6-839F-60F3AFF5B1E2");
    public SchemaEntityFilter()
    {
        this.filter = new ExtensibleStorageFilter(this.GetGuid());
    }
    public Guid GetGuid()
    {
        return guid;
    }
    private Schema GetValidSchema()
    {
        Schema schema = Schema.Lookup(guid);
        bool flag = schema == null || !schema.IsValidObject;
        if (flag)
        {
            schema = this.CreateSchema();
        }
        Schema result = schema;
        return result;
    }
    /// <summary>
    /// The schema has no fields, so the presence of the entity alone marks the element. Public read
    /// and write access levels apply.
    /// </summary>
    private Schema CreateSchema()
    {
        SchemaBuilder schemaBuilder = new SchemaBuilder(guid);
        schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
        schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
        schemaBuilder.SetSchemaName("CurveDrawerStorage");
        Schema result = schemaBuilder.Finish();
        return result;
    }
    /// <summary>
    /// Setting an entity modifies the element, so Revit requires an open transaction around this
    /// call.
    /// </summary>
    public void AttachEntity(Element element)
    {
        Schema validSchema = this.GetValidSchema();
        Entity entity = new Entity(validSchema);
        element.SetEntity(entity);
    }
    public bool Filter(Autodesk.Revit.DB.Element element)
    {
        bool flag = this.filter.PassesFilter(element);
        return flag;
    }


    public Guid SchemaGuid()
    {
        return guid;
    }

    /// <summary>
    /// Returns a new filter instance on each call, for use in element collectors.
    /// </summary>
    public ElementFilter CreateFilter()
    {
        return new ExtensibleStorageFilter(guid);
    }
}
