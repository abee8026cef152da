using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

/// <summary>
/// The analysis shapes carry an entity of the filter's schema, which the filter finds them by.
/// </summary>
internal sealed partial class SchemaRecordFilter
{
    public ElementFilter CreateFilter()
    {
        return _schemaFilter;
    }

    /// <summary>
    /// Marks the element as an analysis shape, so that the filter passes it. It must run inside a
    /// transaction.
    /// </summary>
    public void CreateFilter(Element element)
    {
        var entity = new Entity(GetSchema());
        entity.Set("ElementUniqueId", element.UniqueId);
        element.SetEntity(entity);
    }

    private Schema GetSchema()
    {
        var schema = Schema.Lookup(_schemaId);
        if (schema != null && schema.IsValidObject)
        {
            return schema;
        }

        var builder = new SchemaBuilder(_schemaId);
        builder.SetReadAccessLevel(AccessLevel.Public);
        builder.SetWriteAccessLevel(AccessLevel.Public);
        builder.SetSchemaName("SchemaRecordFilter");
        builder.AddSimpleField("ElementUniqueId", typeof(string));
        return builder.Finish();
    }
}
