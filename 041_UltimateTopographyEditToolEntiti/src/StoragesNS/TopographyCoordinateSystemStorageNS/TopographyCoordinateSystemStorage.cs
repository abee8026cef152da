/*
 * Persists a topography coordinate system on an element as one integer array in extensible storage
 * and rebuilds the system from a TopographySurface. Save writes the list from GetIndexes, which
 * holds three point indexes and a vertical direction. Get reads the list back, takes the points at
 * those indexes from the surface's current point list and constructs the system. It applies the
 * stored direction only when a fourth entry exists. A surface without a usable entity yields an
 * invalid system.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Architecture;
using UltimateTopographyEditTool.Common.EnumsNS;
using TopographySurface = Autodesk.Revit.DB.Architecture.TopographySurface;
using Element = Autodesk.Revit.DB.Element;

namespace UltimateTopographyEditTool.Entities.StoragesNS.TopographyCoordinateSystemStorageNS;

internal class TopographyCoordinateSystemStorage : ITopographyCoordinateSystemStorage
{
    /// <summary>
    /// The same GUID is used for Lookup, for SchemaBuilder and for the public Guid property.
    /// </summary>
    private Guid _guid = new Guid("96FFA810-A9E2-4934-942A-0223D9885EC9");

    /// <summary>
    /// Создает или возвращает схему для хранения координат
    /// </summary>
    private Schema GetOrCreateSchema()
    {
        var schema = GetSchema();
        if (schema == null)
        {
            schema = CreateSchema();
        }

        return schema;
    }
    
    /// <summary>
    /// Создает схему для хранения системы координат
    /// </summary>
    private Schema CreateSchema()
    {
        var builder = new SchemaBuilder(_guid);
        builder.SetReadAccessLevel(AccessLevel.Public);
        builder.SetWriteAccessLevel(AccessLevel.Public);
        builder.SetSchemaName("CoordinateSystem");
        builder.AddArrayField(nameof(Field.Indexes), typeof(int));
        return builder.Finish();
    }

    /// <summary>
    /// Возвращает схему для хранения координат
    /// </summary>
    private Schema GetSchema()
    {
        return Schema.Lookup(_guid);
    }

    /// <summary>
    /// Устанавливает координаты в элемент
    /// </summary>
    public void Save(Element elem, TopographyCoordinateSystem system)
    {
        // The new entity replaces any earlier entity of this schema on the element.
        var entity = new Entity(GetOrCreateSchema());
        entity.Set(nameof(Field.Indexes), system.GetIndexes());
        elem.SetEntity(entity);
    }

    /// <summary>
    /// Возвращает координаты, установленные в поверхности
    /// </summary>
    public TopographyCoordinateSystem Get(Autodesk.Revit.DB.Architecture.TopographySurface topo)
    {
        var schema = GetOrCreateSchema();
        var entity = topo.GetEntity(schema);
        if (!IsEntityValid(entity))
        {
            return TopographyCoordinateSystem.GetInvalid();
        }

        // Entries 0–2 are indexes into topo.GetPoints(), so they point to the intended points only
        // while the surface keeps the same point order.
        var indexes = entity.Get<IList<int>>(nameof(Field.Indexes));
        PointWithIndex orig;
        PointWithIndex xax;
        PointWithIndex yax;
        TopographyCoordinateSystem result;
        
        var points = topo.GetPoints();
        // Each point keeps its index so that a later Save writes the same indexes back. Example: a
        // stored [5, 12, 7, 1] takes points 5, 12 and 7 as origin, X and Y, and passes 1 on as the
        // vertical direction.
        orig = new PointWithIndex(points[indexes[0]], indexes[0]);
        xax = new PointWithIndex(points[indexes[1]], indexes[1]);
        yax = new PointWithIndex(points[indexes[2]], indexes[2]);
        result = new TopographyCoordinateSystem(orig, xax, yax);
        // A list with only three entries skips the direction step and keeps the Z that the
        // constructor's cross product produced.
        if (!(indexes.Count < 4))
        {
            var updirection = (VerticalDirection)indexes[3];
            result.SetVerticalDirection(updirection);
        }
        return result;
    }

    public System.Guid Guid => _guid;

    private Mesh GetMesh(Autodesk.Revit.DB.Architecture.TopographySurface topo)
    {
        var geometry = topo.get_Geometry(new Options());
        return geometry.FirstOrDefault((GeometryObject x) => x is Mesh) as Mesh;
    }

    /// <summary>
    /// Проверяет, что сущность верна
    /// </summary>
    private bool IsEntityValid(Entity entity) =>
        entity != null && entity.IsValidObject && entity.IsValid() && entity.Schema != null;

    /// <summary>
    /// Names come from nameof, so Save, Get and CreateSchema all use the same field string.
    /// </summary>
    private enum Field
    {
        Indexes = 0,
    }
}
