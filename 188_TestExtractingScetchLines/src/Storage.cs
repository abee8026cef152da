/*
 * Stores links between Revit elements in extensible storage. LineStorage tags curve elements with
 * one element's UniqueId, and ViewStorage keeps a list of UniqueIds on a view. Each class caches
 * its schema in a static field. The schema is looked up by GUID and built when missing.
 * ViewStorage.SetSchema(View, Element) and RemoveSchema do nothing until another method has loaded
 * the schema. Reading resolves stored UniqueIds in the owner's document and drops elements that no
 * longer resolve.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using TestExtractingScetchLines.Common;
using TestExtractingScetchLines.Common.TopoElementNS;
using Architecture = Autodesk.Revit.DB.Architecture;

internal sealed class LineStorage
{
    private static Schema _schema;

    public static Schema GetSchema()
    {
        // Each call refreshes the cached schema by lookup, and the schema is created only when the
        // lookup finds none or an invalid one.
        _schema = Schema.Lookup(new Guid(Data.LineStorageGuid));
        if (_schema != null && _schema.IsValidObject) return _schema;
        CreateSchema();
        return _schema;
    }

    private static void CreateSchema()
    {
        var schemaBuilder = new SchemaBuilder(new Guid(Data.LineStorageGuid));
        schemaBuilder.SetReadAccessLevel(AccessLevel.Public);

        // Both classes use this schema name, but their GUIDs differ, so the schemas are separate.
        schemaBuilder.SetSchemaName("LineSchema");
        schemaBuilder.AddSimpleField("elemUniqueID", typeof (string));
        _schema = schemaBuilder.Finish();
    }

    public static void SetSchema(CurveElement level, Element topo)
    {
        if (_schema == null
            || !_schema.IsValidObject)
        {
            GetSchema();
        }

        Entity entity = new Entity(_schema);
        // Stores the element's UniqueId, which is what GetElement resolves later.
        entity.Set<string>("elemUniqueID", topo.UniqueId);

        level.SetEntity(entity);
    }


    public static void SetSchema(List<CurveElement> curve, Element topo)
    {
        curve.ForEach(x => SetSchema(x, topo));
    }
  

    public static Element GetElement(CurveElement curve)
    {
        _schema = GetSchema();
        Entity entity = curve.GetEntity(_schema);
        // A curve with no stored entity of this schema returns null.
        if (entity == null || !entity.IsValidObject || entity.Schema == null) return null;
        var uId = entity.Get<string>("elemUniqueID");
        var doc = curve.Document;
        // Resolved in the curve's own document; null if the element no longer exists there.
        return doc.GetElement(uId);
    }

    public static List<TopoElement> GetElement(List<CurveElement> curve)
    {
        var topoFactory = new TopoElementFactory();

        return curve
            .Select(GetElement)
            .Where(x => x != null)
            .Distinct(new ElementIdComparer())
            .Select(topoFactory.CreateTopoElement)
            .Where(x => x != null).ToList();
    }
}
internal sealed class ViewStorage
{
    private static Schema _schema;

    public static Schema GetSchema()
    {
        _schema = Schema.Lookup(new Guid(Data.ViewStorageGuid));
        if (_schema != null && _schema.IsValidObject) return _schema;
        CreateSchema();
        return _schema;
    }

    private static void CreateSchema()
    {
        var schemaBuilder = new SchemaBuilder(new Guid(Data.ViewStorageGuid));
        schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
        schemaBuilder.SetSchemaName("LineSchema");
        schemaBuilder.AddArrayField("elemUniqueId", typeof(string));
        _schema = schemaBuilder.Finish();
    }

    public static void RemoveSchema(View activeView)
    {
        // Without a loaded schema there is nothing to remove, so the call returns silently.
        if(_schema == null || !_schema.IsValidObject) return;
        if(activeView == null || !activeView.IsValidObject) return;
        activeView.DeleteEntity(_schema);
    }

    public static void SetSchema(View activeView, Element selectionElement)
    {
        if (_schema == null
            || !_schema.IsValidObject)
        {
            return;
        }

        var entity = activeView.GetEntity(_schema);
        var curValuse = entity.Get<IList<string>>("elemUniqueId");
        // Removes every occurrence of the element's UniqueId. Except also returns the remaining
        // ids as a distinct set, so duplicates disappear too.
        IList<string> newValue = curValuse.Except(new List<string>{selectionElement.UniqueId}).ToList();
        entity.Set<IList<string>>("elemUniqueId", newValue);
        activeView.SetEntity(entity);
    }

    public static void SetSchema(View activeView, List<Architecture.TopographySurface> selection)
    {
        if (_schema == null
            || !_schema.IsValidObject)
        {
            GetSchema();
        }

        // A fresh entity replaces any list already stored on the view instead of extending it.
        Entity entity = new Entity(_schema);
        IList<string> ids = selection.Select(x => x.UniqueId).ToList();
        entity.Set<IList<string>>("elemUniqueId", ids);

        activeView.SetEntity(entity);
    }

    public static void SetSchema(View activeView, List<Element> selection)
    {
        if (_schema == null || !_schema.IsValidObject)
        {
            GetSchema();
        }
        var currEntity = activeView.GetEntity(_schema);

        // The existing list is read only when the view already holds a valid entity of this
        // schema; otherwise the list starts empty.
        var currList = currEntity != null && currEntity.IsValidObject && currEntity.Schema != null
            ? currEntity.Get<IList<string>>("elemUniqueId").ToList()
            : new List<string>();
        
        IList<string> ids = selection.Select(x => x.UniqueId).ToList();
        // Concat keeps duplicates: stored [a, b] plus selection [b, c] becomes [a, b, b, c].
        var resultIds = currList.Concat(ids).ToList();

        Entity entity = new Entity(_schema);
        entity.Set<IList<string>>("elemUniqueId", resultIds);
        activeView.SetEntity(entity);
    }

    public static List<Element> GetElement(View activeView)
    {
        if (_schema == null || !_schema.IsValidObject)
        {
            GetSchema();
        }
        var entity = activeView.GetEntity(_schema);
        // A view without a stored entity yields an empty list rather than null.
        if(entity == null || !entity.IsValidObject || entity.Schema == null) return new List<Element>();
        var doc = activeView.Document;

        return entity
            .Get<IList<string>>("elemUniqueId")
            .Select(doc.GetElement)
            .Where(x => x != null && x.IsValidObject)
            .ToList();
    }
}
