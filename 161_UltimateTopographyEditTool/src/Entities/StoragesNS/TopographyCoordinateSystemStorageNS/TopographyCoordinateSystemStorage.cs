/*
 * Persists a TopographyCoordinateSystem on an element as a list of integers and rebuilds it from a
 * topography surface. Save writes the output of GetIndexes. Get takes the first three values as
 * positions in the surface's GetPoints list to recreate the frame, then applies the fourth value
 * as the vertical direction when it is present.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS;

namespace UltimateTopographyEditTool.Entities.StoragesNS.TopographyCoordinateSystemStorageNS;

internal class TopographyCoordinateSystemStorage : ITopographyCoordinateSystemStorage
{
    private Guid _guid = new("9538B354-9D8A-44F7-BDD5-108B87AFF5E0");

    private Schema GetOrCreateSchema()
    {
        var schema = GetSchema();
        if (schema == null) schema = CreateSchema();
        return schema;
    }

    private Schema CreateSchema()
    {
        var sb = new SchemaBuilder(_guid);
        sb.SetReadAccessLevel(AccessLevel.Public);
        sb.SetWriteAccessLevel(AccessLevel.Public);
        sb.SetSchemaName("TopographyCoordinateSystem");
        sb.AddArrayField("Indexes", typeof(int));

        return sb.Finish();
    }

    private Schema GetSchema()
    {
        return Schema.Lookup(_guid);
    }

    public void Save(Element elem, TopographyCoordinateSystem system)
    {
        var entity = new Entity(GetOrCreateSchema());
        entity.Set(nameof(Field.Indexes), system.GetIndexes());
        elem.SetEntity(entity);
    }

    public TopographyCoordinateSystem Get(TopographySurface topo)
    {
        var schema = GetOrCreateSchema();
        var entity = topo.GetEntity(schema);
        // A missing or unusable entity yields the invalid system rather than null, so callers test
        // IsValid.
        if (!IsEntityValid(entity)) return TopographyCoordinateSystem.GetInvalid();

        var indexes = entity.Get<IList<int>>(nameof(Field.Indexes));

        // The stored indexes are positions in this list, so they must be in range for the
        // surface's current points or the lookups below throw.
        var points = topo.GetPoints();

        var origin = new PointWithIndex(points[indexes[0]], indexes[0]);
        var xAxis = new PointWithIndex(points[indexes[1]], indexes[1]);
        var yAxis = new PointWithIndex(points[indexes[2]], indexes[2]);

        var system = new TopographyCoordinateSystem(origin, xAxis, yAxis);

        // A record with only three entries keeps the direction that the cross product in the
        // constructor gave.
        if (indexes.Count < 4) return system;

        var verticalDirection = (VerticalDirection)indexes[3];

        system.SetVerticalDirection(verticalDirection);

        return system;
    }

    public Guid Guid => _guid;

    private Mesh GetMesh(TopographySurface topo)
    {
        var geometryElement = topo.get_Geometry(new Options());
        return geometryElement.FirstOrDefault(x => x is Mesh) as Mesh;
    }

    private bool IsEntityValid(Entity entity)
    {
        // Requires a live entity that has a schema and holds data before any field is read.
        if (entity is not null) return entity.IsValidObject && entity.IsValid() && entity.Schema is not null;

        return false;
    }

    private enum Field
    {
        Indexes
    }
}
