/*
 * Stores a list of XYZ points on a Revit element through extensible storage and reads it back.
 * Each public call first resolves the schema through GetSchema. GetSchema looks the schema up by
 * its fixed GUID, builds it only when none is found, and caches the result in the static field.
 * SetBorderPoints replaces any entity of this schema already on the element, so it must run inside
 * an open transaction. GetBorderPoints returns an empty list when the element carries no valid
 * entity.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using FilledRegionMy.Common;

/// <summary>
/// 边界点存储工具类
/// </summary>
internal sealed class BorderPointsStorage
{
    /// <summary>
    /// 架构
    /// </summary>
    private static Schema _schema;

    /// <summary>
    /// 获取或创建架构
    /// </summary>
    /// <returns></returns>
    public static Schema GetSchema()
    {
        // The lookup runs on every call, so a schema already registered in the session is reused
        // and the builder runs only when none exists or the cached one is no longer valid.
        _schema = Schema.Lookup(new System.Guid(Data.BorderPointsStorageGuid));
        //如果架构为空
        if (_schema == null || !_schema.IsValidObject)
        {
            CreateSchema();
        }

        return _schema;
    }

    /// <summary>
    /// 创建架构
    /// </summary>
    private static void CreateSchema()
    {
        SchemaBuilder schemaBuilder = new SchemaBuilder(new System.Guid(Data.BorderPointsStorageGuid));
        schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
        schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
        schemaBuilder.SetSchemaName("FilledRegionMy");
        // A single array field holds the points. Its name must match the string used by Get and
        // Set below.
        FieldBuilder fieldBuilder = schemaBuilder.AddArrayField("BorderPoints", typeof(XYZ));
        // The Length spec means the field is read and written with a length unit, which below is
        // always feet.
        fieldBuilder.SetSpec(SpecTypeId.Length);
        _schema = schemaBuilder.Finish();
    }

    /// <summary>
    /// 获取边框点
    /// </summary>
    /// <param name="element"></param>
    /// <returns></returns>
    public static List<XYZ> GetBorderPoints(Element element)
    {
        _schema = GetSchema();
        Entity entity = element.GetEntity(_schema);
        List<XYZ> listBorderPoint;
        if (!EntityIsValid(entity))
        {
            listBorderPoint = new List<XYZ>();
        }
        else
        {
            // Feet is Revit's internal length unit, so the stored points come back without
            // conversion.
            listBorderPoint = entity.Get<IList<XYZ>>("BorderPoints", UnitTypeId.Feet).ToList();
        }

        return listBorderPoint;
    }

    /// <summary>
    /// 设置边框点
    /// </summary>
    /// <param name="element"></param>
    /// <param name="borderPoints"></param>
    public static void SetBorderPoints(Element element, List<XYZ> borderPoints)
    {
        _schema = GetSchema();
        Entity entity = new Entity(_schema);
        // The variable is declared as IList<XYZ> so the generic Set infers IList<XYZ>, the type
        // array fields are written as and the type Get reads back.
        IList<XYZ> xyzSaveList = new List<XYZ>(borderPoints);
        entity.Set("BorderPoints", xyzSaveList, UnitTypeId.Feet);
        element.SetEntity(entity);
    }

    /// <summary>
    /// 实体是有效值
    /// </summary>
    /// <param name="entity"></param>
    /// <returns></returns>
    private static bool EntityIsValid(Entity entity)
    {
        bool result = entity != null && entity.IsValidObject && entity.IsValid() && entity.Schema != null;
        return result;
    }
}
