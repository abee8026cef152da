/*
 * Tags elements with an empty extensible-storage entity under a fixed schema GUID, then finds
 * every tagged element in a document and collects the curves in its geometry. Mark looks up the
 * schema, or builds it with public read and write access and no fields. GetMarkedCurves filters by
 * the GUID alone.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Collections.Generic;
using System.Linq;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthPreviewCreatorNS.SketchPreviewMarkStorage
{
	internal class SketchPreviewMarkStorage : ISketchPreviewMarkStorage
	{
		private readonly Guid _guid = new Guid("04F967A7-4F71-41AD-B1AA-C9C5FF3607E6");

		private Schema GetOrCreateSchema()
		{
			var schema = Schema.Lookup(_guid);
			// A schema that is missing or no longer valid is built again under the same GUID.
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
			schemaBuilder.SetSchemaName("SketchPreviewDataStorage");
			return schemaBuilder.Finish();
		}

		public void Mark(IList<Element> elems)
		{
			var schema = GetOrCreateSchema();
			foreach (var element in elems)
			{
				var entity = new Entity(schema);
				element.SetEntity(entity);
			}
		}

		public IList<Curve> GetMarkedCurves(Document doc)
		{
			var extensibleStorageFilter = new ExtensibleStorageFilter(_guid);

			var collector = new FilteredElementCollector(doc)
				.WherePasses(extensibleStorageFilter)
				.ToElements();

			var allCurves = collector.SelectMany(GetCurvesFromElement).ToList();
			return allCurves;
		}

		private IEnumerable<Curve> GetCurvesFromElement(Element element)
		{
			var geometryElement = element.get_Geometry(new Options());
			// Keeps only top-level geometry objects that are curves; any other geometry is
			// skipped.
			var geometryObjects = geometryElement.Where(x=> x is Curve).ToList();
			return geometryObjects.Cast<Curve>().ToList();
		}
	}
}
