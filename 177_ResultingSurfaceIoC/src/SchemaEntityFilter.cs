/*
 * Tags Revit elements with an empty extensible-storage entity under one fixed schema and tests for
 * that tag. AttachEntity creates the schema the first time it is needed and writes the entity.
 * HasEntity, IsExcluded and AllowElement all answer whether an element carries the tag, through a
 * filter built once in the constructor.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using ResultingSurfaceIoC.Entities.LineNS;
using System;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class SchemaEntityFilter : ElementExclusionChecker
{
    private readonly ExtensibleStorageFilter _filter = default(ExtensibleStorageFilter);
    private readonly System.Guid _schemaGuid = new System.Guid("ea9354d2-787f-49e2-9c79-40e316670b61");
    public SchemaEntityFilter() : base()
    {
        _filter = new ExtensibleStorageFilter(this.GetSchemaGuid());
    }

    public System.Guid GetSchemaGuid()
    {
        return _schemaGuid;
    }

    private Schema _CreateAndGetSchema()
    {
        // A registered and valid schema is reused; otherwise a new one is built with public read
        // and write access and no fields.
        Schema schema = Schema.Lookup(_schemaGuid);
        if (schema == null || !schema.IsValidObject)
            schema = _CreateSchema();
        return schema;
    }
    private Schema _CreateSchema()
    {
        SchemaBuilder builder = new SchemaBuilder(_schemaGuid);
        builder.SetReadAccessLevel(AccessLevel.Public);
        builder.SetWriteAccessLevel(AccessLevel.Public);
        builder.SetSchemaName("HasMaskIoC");
        return builder.Finish();
    }

    public void AttachEntity(Element element)
    {
        Entity ext = new Entity(_CreateAndGetSchema());
        element.SetEntity(ext);
    }
    public bool HasEntity(Element element)
    {
        return _filter.PassesFilter(element);
    }

    public bool IsExcluded(Element element) => HasEntity(element);

    public bool AllowElement(Element element) => HasEntity(element);
}
