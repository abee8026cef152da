/*
 * Holds two separate helpers. The first is a curve tool with one always-visible hover label that
 * can be moved to a point. The second is an extensible-storage marker that tags elements with an
 * empty entity of a fixed schema and later detects that tag. Mark creates the schema when it is
 * first needed, while IsMarked relies only on a filter built from the same schema guid.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using RevitWPFConnector.Model.Common.Templates;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class CurveMarkerTool : CurveShape
{
    private readonly HoverBillboard _hoverLbl3D;
    
    public CurveMarkerTool(Autodesk.Revit.UI.UIApplication app) : base(app)
    {
        _hoverLbl3D = new HoverBillboard(DrawOptions.Primary);
        _hoverLbl3D.SetVisibility(System.Windows.Visibility.Visible);
        // The label stays shown even when idle.
        _hoverLbl3D.SetHideWhenIdle(false);
        GetTool().Add(_hoverLbl3D);
        SetHandleVisible(true);
        
        // Hit testing matches draggable billboard text models.
        HitType = typeof(DraggableBillboardTextModel3D);
    }

    public void ShowMarkerAt(XYZ newFirstPoint, Curve newCurve)
    {
        // A null point leaves the label where it was.
        if (newFirstPoint is null) { return; }
        
        _hoverLbl3D?.SetCenter(VectorExtensions.ToVector3(newFirstPoint));
    }
}

internal sealed class SketchModeMarkStorage : CurveDrawerNS.Entities.Storages.InSketchModeMarkStorageNS.IInSketchModeMarkStorage
{
    private readonly ExtensibleStorageFilter _filter;
    private readonly System.Guid _schemaGuid = new System.Guid("61465466");
    public SketchModeMarkStorage()
    {
        _filter = new ExtensibleStorageFilter(SchemaGuid());
    }

    public System.Guid SchemaGuid()
    {
        return _schemaGuid;
    }
    
    private Schema GetSchema()
    {
        Schema schema = Schema.Lookup(_schemaGuid);

        // A schema that is absent or no longer valid is rebuilt under the same guid, with public
        // read and write access.
        if (schema is null || !schema.IsValidObject)
        {
            schema = CreateSchema();
        }

        return schema;
    }

    private Schema CreateSchema()
    {
        var schemaBuilder = new SchemaBuilder(_schemaGuid);
        schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
        schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
        schemaBuilder.SetSchemaName("DoesPlaneMarked");
        var schema = schemaBuilder.Finish();
        return schema;
    }

    public void Mark(Element element)
    {
        Schema schema = GetSchema();
        // The entity carries no fields; its presence alone is the mark.
        Entity entity = new Entity(schema);

        element.SetEntity(entity);
    }

    public bool IsMarked(Element element)
    {
        // The filter passes when the element holds any entity of this schema, so it reflects an
        // earlier Mark without reading the entity.
        bool isMarked = _filter.PassesFilter(element);
        return isMarked;
    }
}
