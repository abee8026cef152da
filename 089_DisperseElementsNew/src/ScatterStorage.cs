/*
 * Keeps one boolean KeepInsideBoundary flag in Revit extensible storage. The flag sits either on a
 * given element or, for the whole document, on the first DataStorage element that carries the
 * schema. GetSchema looks the schema up on every call and builds it with public read and write
 * access when it is missing.
 */
using Autodesk.Revit.DB;
using System.Linq;
using System;
using Autodesk.Revit.DB.ExtensibleStorage;
using DisperseElementsNew.Common;

internal static class ScatterStorage
{
    private static Schema schema;

    private static Guid Guid = new Guid(ProjectGuid.RhinoPointKDGuid);

    private static Guid EmptyFamilyGuid = new Guid(ProjectGuid.RhinoPointKDEmptyFamiliGuId);

    /// <summary>
    /// One flag field; needs an open transaction.
    /// </summary>
    public static void SetToElement(Element element, bool value)
    {
        // SetEntity replaces any entity of this schema already on the element.
        var entity = new Entity(GetSchema());
        entity.Set("KeepInsideBoundary", value);
        element.SetEntity(entity);
    }

    /// <summary>
    /// False when the element holds no flag.
    /// </summary>
    public static bool GetFromElement(Element element)
    {
        var entity = element.GetEntity(GetSchema());
        return entity != null && entity.IsValid() && entity.Get<bool>("KeepInsideBoundary");
    }

    /// <summary>
    /// The document keeps its flag on a data storage element; creating it needs an open transaction.
    /// </summary>
    public static void SetToDocument(Document doc, bool value)
    {
        SetToElement(FindStorage(doc) ?? DataStorage.Create(doc), value);
    }

    public static bool GetFromDocument(Document doc)
    {
        var storage = FindStorage(doc);
        return storage != null && GetFromElement(storage);
    }

    private static Schema GetSchema()
    {
        // The static field is overwritten on each call, so it only holds the latest lookup.
        schema = Schema.Lookup(Guid);
        if (schema == null || !schema.IsValidObject)
        {
            var builder = new SchemaBuilder(Guid);
            builder.SetReadAccessLevel(AccessLevel.Public);
            builder.SetWriteAccessLevel(AccessLevel.Public);
            builder.SetSchemaName("KeepInsideBoundaryStorage");
            builder.AddSimpleField("KeepInsideBoundary", typeof(bool));
            schema = builder.Finish();
        }
        return schema;
    }

    /// <summary>
    /// Finds the first DataStorage element carrying data of this schema, or returns null when none
    /// exists yet.
    /// </summary>
    private static DataStorage FindStorage(Document doc) =>
        new FilteredElementCollector(doc).OfClass(typeof(DataStorage)).WherePasses(new ExtensibleStorageFilter(Guid)).Cast<DataStorage>().FirstOrDefault();
}
