/*
 * Stores crease lines on an element as a flat list of endpoints in an extensible-storage entity
 * and turns them back into lines when read. Save replaces the element's entity under the fixed
 * schema. GetSavedCreases checks the filter, then the entity, before pairing the points back into
 * lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;

namespace UltimateTopographyEditTool.Entities.StoragesNS.CreaseInTopoElemStorageNS;

internal class CreaseInTopoElemStorage : ICreaseInTopoElemStorage
{
  private readonly IRTreeXYZComparer _rTreeXyzComparer;

  private readonly ExtensibleStorageFilter _filter;

  /// <summary>
  /// The same schema id keys both the lookup and the filter, so stored data is found only while it
  /// stays constant.
  /// </summary>
  private Guid _guid => new Guid("E0E7E27D-C8F9-4BF3-B6B6-284971A7378D");

  private enum Field
  {
    Points
  }

  public CreaseInTopoElemStorage(IRTreeXYZComparer rTreeXyzComparer)
  {
    _rTreeXyzComparer = rTreeXyzComparer;
    _filter = new ExtensibleStorageFilter(_guid);
  }

  public void Save(Element element, IList<Line> lines)
  {
    var entity = new Entity(GetOrCreateSchema());
    var points = GetPointsFromLines(lines);
    // Feet is Revit's internal length unit and matches the field's Length spec.
    entity.Set<IList<XYZ>>("Points", points, UnitTypeId.Feet);
    element.SetEntity(entity);
  }

  private IList<XYZ> GetPointsFromLines(IList<Line> lines)
  {
    // Each line adds its start point and then its end point, so n lines give 2n points in order.
    return lines.SelectMany((Line s) => Enumerable.Range(0, 2).Select(s.GetEndPoint)).ToList();
  }

  private Schema GetOrCreateSchema()
  {
    var schema = Schema.Lookup(_guid);
    // A schema that is missing or invalid in this session is rebuilt under the same id.
    if (schema == null || !schema.IsValidObject)
    {
      schema = CreateSchema();
    }
    return schema;
  }

  private Schema CreateSchema()
  {
    var schemaBuilder = new SchemaBuilder(_guid);
    schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
    schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
    schemaBuilder.SetSchemaName("PointListSchema");
    schemaBuilder.AddArrayField("Points", typeof(XYZ)).SetSpec(SpecTypeId.Length);
    return schemaBuilder.Finish();
  }

  public IList<Line> GetSavedCreases(Element element)
  {
    if (!IsMarked(element))
    {
      return new List<Line>();
    }
    var entity = element.GetEntity(GetOrCreateSchema());
    if (!IsEntityValid(entity))
    {
      return new List<Line>();
    }
    var points = entity.Get<IList<XYZ>>("Points", UnitTypeId.Feet);
    return CreateCresesFromPoints(points);
  }

  private IList<Line> CreateCresesFromPoints(IList<XYZ> points)
  {
    XYZ end = null;
    var list = new List<Line>();
    // Points are read in pairs (0,1), (2,3) and so on; a trailing odd point is ignored, so 5
    // points give at most two lines.
    for (int i = 0; i < points.Count - 1; i += 2)
    {
      XYZ start = points[i];
      end = points[i + 1];
      // Pairs whose points coincide are dropped, as they cannot form a line.
      if (start.IsAlmostEqualTo(end))
      {
        continue;
      }
      list.Add(Line.CreateBound(start, end));
    }
    return list;
  }

  private bool IsEntityValid(Entity entity)
  {
    if (entity != null && entity.IsValidObject && entity.IsValid())
    {
      return entity.Schema != null;
    }
    return false;
  }

  public bool IsMarked(Element element)
  {
    return _filter.PassesFilter(element);
  }
}
