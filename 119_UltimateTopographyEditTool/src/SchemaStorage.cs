/*
 * Marks Revit elements with an Extensible Storage entity of one fixed schema, then later finds
 * every element carrying that schema and pulls curves out of its geometry. GetSchema reuses the
 * registered schema or builds one with public read and write access and no fields, so each entity
 * is only a marker. StoreEntities writes the marker, and LoadCurves filters on the same GUID and
 * flattens the curves of each match.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Collections.Generic;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class SchemaStorage : ICurveCollector
{
	private readonly Guid _FutureVariable = new Guid("d5b53cc4-6d58-43f7-b3c6-15da85c38bb6");

	public SchemaStorage()
	{

	}

	private Schema GetSchema()
	{
		var _Schema = Schema.Lookup(this._FutureVariable);
		if (_Schema == null || !_Schema.IsValidObject)
			_Schema = CreateSchema();
		return _Schema;
	}

	private Schema CreateSchema()
	{
		var _SchemaBuilder = new SchemaBuilder(this._FutureVariable);
		_SchemaBuilder.SetReadAccessLevel(AccessLevel.Public);
		_SchemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
		_SchemaBuilder.SetSchemaName("JBElementDataItemS");
		return _SchemaBuilder.Finish();
	}

	public void StoreEntities(IList<Element> ElementCollection)
	{
		var Schema = GetSchema();
		foreach (var item in ElementCollection)
		{
			var NewEntity = new Entity(Schema);
			item.SetEntity(NewEntity);
		}
	}

	public IList<Curve> LoadCurves(Document NewDocument)
	{
		var NewDocument2 = NewDocument;

		var _Schema = new ExtensibleStorageFilter(this._FutureVariable);

		var NewDocumentCollection = new FilteredElementCollector(NewDocument2)
																.WherePasses(_Schema)
																.ToElements();
		
		return NewDocumentCollection
						.SelectMany(GetCurves)
						.ToList();
	}

	private IEnumerable<Curve> GetCurves(Element _Element)
	{
		// Uses default Options and keeps only top-level geometry objects that are curves; curves
		// nested inside geometry instances are not unpacked.
		var _Options = new Options();
		return _Element.get_Geometry(_Options)
				.Where(x => x is Curve)
				.Cast<Curve>()
				.ToList();
	}
}
