/*
 * Keeps one extensible storage schema, keyed by Data.FloorTypeIdStorageGuid, whose single
 * ElementId field "SourceFloorId" records a source floor id on an element. Every public method
 * first calls GetSchema. GetSchema looks the schema up and builds it only when the lookup returns
 * null or an invalid object, refreshing the static _schema each time.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using FilledRegionMy.Common;

internal sealed class SchemaStore {

    private static Schema _schema;
    private static readonly Guid SchemaGuid = new Guid(Data.FloorTypeIdStorageGuid);



    public static Schema GetSchema() {
        _schema = Schema.Lookup(SchemaGuid);

        if (_schema == null || !_schema.IsValidObject)
            CreateSchema();

        return _schema;
    }

    private static void CreateSchema() {
        var builder = new SchemaBuilder(SchemaGuid);
        builder.SetReadAccessLevel(AccessLevel.Public);
        builder.SetSchemaName("Identification Data");
        // The field name here must match the string used by the Get and Set calls below.
        builder.AddSimpleField("SourceFloorId", typeof(ElementId));

        _schema = builder.Finish();
    }

    public static ElementId GetStoredElementId(Element element) {
        _schema = GetSchema();
        var entity = element.GetEntity(_schema);

        // When the element has no valid entity for this schema, the result is
        // ElementId.InvalidElementId.
        var id = Valid(entity) ? entity.Get<ElementId>("SourceFloorId") : ElementId.InvalidElementId;

        return id;
    }
    public static void SetStoredElementId(Element element, ElementId floorId) {
        _schema = GetSchema();
        // A fresh entity holding only this id is written, replacing the element's entity for this
        // schema.
        var entity = new Entity(_schema);

        entity.Set("SourceFloorId", floorId);

        element.SetEntity(entity);
    }

    private static bool Valid(Entity entity) {
        return entity != null && entity.IsValidObject && entity.IsValid() && entity.Schema != null;
    }

    public static  void DeleteSchemaEntity(Element element) {
        _schema = GetSchema();

        element.DeleteEntity(_schema);
    }

    /// <summary>
    /// Calls DeleteSchemaEntity on each element in list order.
    /// </summary>
    public static void DeleteSchemaEntities(System.Collections.Generic.List<Element> elements) {
        elements.ForEach(DeleteSchemaEntity);
    }
}
