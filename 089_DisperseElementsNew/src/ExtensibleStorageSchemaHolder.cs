using System.Linq;
using System;
using System.Collections.Generic;
using DisperseElementsNew.Common.Entities.Data.MultipleFamilies;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using static DisperseElementsNew.Common.ProjectGuid;

internal sealed class ExtensibleStorageSchemaHolder
{
    private static Schema schema;

    public ExtensibleStorageSchemaHolder()
    {
    }

    /// <summary>
    /// Derived from the shared project GUID constant, so the stored data and this schema stay tied
    /// to that identifier.
    /// </summary>
    private static Guid schemaGuid = new Guid(AdvancedScatterStorageGuid);

    /// <summary>
    /// The mix is kept as its JSON text (MultipleFamiliesCollection.Serialize) in one field.
    /// </summary>
    private static Schema GetSchema()
    {
        schema = Schema.Lookup(schemaGuid);
        if (schema == null || !schema.IsValidObject)
        {
            var builder = new SchemaBuilder(schemaGuid);
            builder.SetReadAccessLevel(AccessLevel.Public);
            builder.SetWriteAccessLevel(AccessLevel.Public);
            builder.SetSchemaName("AdvancedScatterStorage");
            builder.AddSimpleField("MultipleFamilies", typeof(string));
            schema = builder.Finish();
        }
        return schema;
    }

    /// <summary>
    /// Needs an open transaction.
    /// </summary>
    public static void SetElementOwnerStorage(Element element, MultipleFamiliesCollection collection)
    {
        var entity = new Entity(GetSchema());
        entity.Set("MultipleFamilies", collection.Serialize());
        element.SetEntity(entity);
    }

    /// <summary>
    /// Null when the element holds no mix.
    /// </summary>
    public static MultipleFamiliesCollection GetFromElement(Element element)
    {
        var entity = element.GetEntity(GetSchema());
        if (entity == null || !entity.IsValid())
            return null;
        return MultipleFamiliesCollection.Deserialize(entity.Get<string>("MultipleFamilies"));
    }

    /// <summary>
    /// The element's mix with only the types the document still holds; an empty mix when it holds none.
    /// </summary>
    public static MultipleFamiliesCollection GetCompleteFamiliesCollection(Element element)
    {
        var collection = GetFromElement(element) ?? new MultipleFamiliesCollection();
        collection.Elements = collection.Elements.Where(e => element.Document.GetElement(e.FamilySymbolId) is FamilySymbol symbol && symbol.IsValidObject).ToList();
        return collection;
    }

    /// <summary>
    /// The document keeps its last mix on a data storage element; creating it needs an open transaction.
    /// </summary>
    public static void SetToDocument(Document doc, MultipleFamiliesCollection collection)
    {
        SetElementOwnerStorage(FindStorage(doc) ?? DataStorage.Create(doc), collection);
    }

    /// <summary>
    /// Null when the document holds no mix.
    /// </summary>
    public static MultipleFamiliesCollection GetFromDocument(Document doc)
    {
        var storage = FindStorage(doc);
        return storage == null ? null : GetFromElement(storage);
    }

    private static DataStorage FindStorage(Document doc) =>
        new FilteredElementCollector(doc).OfClass(typeof(DataStorage)).WherePasses(new ExtensibleStorageFilter(schemaGuid)).Cast<DataStorage>().FirstOrDefault();

    [Serializable]
    private sealed class MultipleFamiliesPredicate
    {
        public static Func<MultipleFamiliesElement, bool> predicate;

        public static readonly MultipleFamiliesPredicate instance;

        static MultipleFamiliesPredicate()
        {
            instance = new MultipleFamiliesPredicate();
        }
    }

    private sealed class StorageData
    {
        public IList<double> doubleValues;

        public IList<int> intValues;
    }
}
