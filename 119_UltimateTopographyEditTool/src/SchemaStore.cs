using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// ExtensibleStorage
/// </summary>
internal sealed class SchemaStore: IGuidMarker
{
    /// <summary>
    /// 확장 스키마 ID
    /// </summary>
    private readonly Guid             _schemaGuid              = new Guid(StringResolver.Lookup2(-1193609154));

    public Guid SchemaId()
    {
        return _schemaGuid;
    }

    #region 확장 스토리지

    /// <summary>
    /// 스키마를 가져 오는 메서드, 없거나 유효하지 않으면 새로 만든다.
    /// </summary>
    /// <returns>생성된 스키마</returns>
    private Schema GetSchema() =>
            Schema.Lookup(_schemaGuid) is { IsValidObject: true } resultSchema
                    ? resultSchema
                    : CreateSchema();

    /// <summary>
    ///     스키마 를 만드는 메서드 이며, 읽기와 쓰기 <see cref="AccessLevel" /> 를 Public 으로 진행
    /// </summary>
    /// <returns>리턴: 스키마.</returns>
    private Schema CreateSchema()
    {
        // The schema defines no fields, so entities written with it carry only the marker of the
        // schema itself.
        var schemaBuilder = new SchemaBuilder(_schemaGuid);
        schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
        schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
        schemaBuilder.SetSchemaName(StringResolver.Lookup2(-1193609197));
        return schemaBuilder.Finish();
    }

    public void WriteEntity(Element element)
    {
        // SetEntity replaces any earlier entity of this schema on the element, so repeated calls
        // leave one empty record.
        var entity = new Entity(GetSchema());
        element.SetEntity(entity);
    }

    #endregion
}
