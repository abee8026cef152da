/*
 * Tags elements with an empty extensible-storage entity under a fixed schema GUID, then finds
 * every tagged element in a document and reads its curves back. The schema is looked up first and
 * is built only when it is missing or invalid, with public read and write access and no fields.
 * For each element, GetMarkedCurves keeps only the Curve objects from its default geometry and
 * skips any other geometry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthPreviewCreatorNS.SketchPreviewMarkStorage
{
  internal class SketchPreviewMarkStorage : ISketchPreviewMarkStorage
  {
    private Schema GetOrCreateSchema()
    {
      Schema schema = Schema.Lookup(_guid);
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
      schemaBuilder.SetSchemaName("SketchPreviewMarkStorage");
      return schemaBuilder.Finish();
    }

    public void Mark(IList<Element> elems)
    {
      Schema schema = GetOrCreateSchema();
      foreach (var elem in elems)
      {
        var entity = new Entity(schema);
        // The entity holds no data; its schema alone is the mark that ExtensibleStorageFilter
        // looks for.
        elem.SetEntity(entity);
      }
    }

    public IList<Curve> GetMarkedCurves(Document doc)
    {
      var filter = new ExtensibleStorageFilter(_guid);
      return new FilteredElementCollector(doc)
        .WherePasses(filter)
        .ToElements()
        .SelectMany(GetCurvesFromElement)
        .ToList();
    }

    private IEnumerable<Curve> GetCurvesFromElement(Element element)
    {
      var geometryElement = element.get_Geometry(new Options());

      return geometryElement.Where(x => x is Curve).Cast<Curve>().ToList();
    }

    private readonly Guid _guid = new Guid("92A033DC-198B-43FB-9E9E-C346D32C584B");
  }
}
