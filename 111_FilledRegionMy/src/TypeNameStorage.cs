/*
 * Stores and reads one string, ObjectName, on any element through an extensible storage schema
 * that is looked up by GUID and created on first use. GetTypeName returns an empty string when the
 * element has no valid entity.
 */
#region Namespaces
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using FilledRegionMy.Common;
#endregion

internal sealed class TypeNameStorage
{
    #region Private fields
    private static Schema _schema;
    #endregion

    #region Public methods
    /// <summary>
    /// Looks the schema up on every call and rebuilds it only when it is missing or no longer
    /// valid, so the static field is refreshed each time.
    /// </summary>
    public static Schema GetSchema()
    {
        _schema = Schema.Lookup(new Guid(Data.TypeNameStorageGuid));
        if (_schema == null || !_schema.IsValidObject)
            Create();
        return _schema;
    }

    private static void Create()
    {
        var builder = new SchemaBuilder(new Guid(Data.TypeNameStorageGuid));
        builder.SetReadAccessLevel(AccessLevel.Public);
        builder.SetSchemaName("FilledRegionSchema");
        builder.AddSimpleField("ObjectName", typeof(string));
        _schema = builder.Finish();
    }

    public static string GetTypeName(Element element)
    {
        _schema = GetSchema();
        var entity = element.GetEntity(_schema);

        return !CheckEntity(entity)
            ? string.Empty
            : entity.Get<string>("ObjectName");
    }

    public static void SetTypeName(Element element, string value)
    {
        _schema = GetSchema();
        // A new entity replaces any existing one of this schema on the element; this changes the
        // document, so it needs an open transaction.
        var entity = new Entity(_schema);
        entity.Set("ObjectName", value);
        element.SetEntity(entity);
    }

    private static bool CheckEntity(Entity entity)
    {
        var result = entity != null && entity.IsValidObject &&
                     entity.IsValid() && entity.Schema != null;
        return result;
    } 
    #endregion
}
