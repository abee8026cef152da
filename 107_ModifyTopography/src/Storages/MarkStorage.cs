/*
 * Marks elements with an extensible storage entity and later removes those entities again. SetMark
 * creates the schema on first use, with one public-read string field, and attaches an entity
 * holding a fixed text. DeleteMarkedElements finds every element carrying the schema through
 * StorageFilter and deletes the entity from it; the elements themselves stay in the document.
 */
#region Namespaces

using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

#endregion

namespace ModifyTopography.Storages;

/// <summary>
///     Storing data directly by an element in a document
/// </summary>
internal class MarkStorage
{
    public static void SetMark(Element element)
    {
        // Null or invalid elements, and elements whose document is no longer valid, are skipped.
        if (element?.IsValidObject != true || element.Document?.IsValidObject != true) return;

        var document = element.Document;

        var schema = Schema.Lookup(Guids.MarkStorageGuid);

        // The schema is looked up by GUID and built only when absent, inside its own transaction.
        if (schema == null)
        {
            using (var transaction = new Transaction(document))
            {
                transaction.Start("Create storage");

                var schemaBuilder = new SchemaBuilder(Guids.MarkStorageGuid);

                schemaBuilder.SetReadAccessLevel(AccessLevel.Public);

                schemaBuilder.AddSimpleField("MarkField", typeof(string));

                schemaBuilder.SetSchemaName("ModifyTopographyMarkStorageGuid");

                schema = schemaBuilder.Finish();

                transaction.Commit();
            }
        }

        // Each call replaces any entity of this schema already on the element. Failures, such as
        // starting a transaction while another is open, are ignored.
        try
        {
            using (var transaction = new Transaction(document))
            {
                transaction.Start("Set data");

                var entity = new Entity(schema);

                var field = schema.GetField("MarkField");

                var data = "ModifyTopographyMark";

                entity.Set(field, data);

                element.SetEntity(entity);

                transaction.Commit();
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// No transaction is started here, so the caller must have one open; otherwise each
    /// DeleteEntity failure is swallowed and nothing changes.
    /// </summary>
    public static void DeleteMarkedElements(Document doc)
    {
        var schema = Schema.Lookup(Guids.MarkStorageGuid);

        if (schema == null) return;

        var elements = new FilteredElementCollector(doc)
            .WherePasses(StorageFilter)
            .ToList();

        foreach (var element in elements)
            try
            {
                element.DeleteEntity(schema);
            }
            catch (Exception)
            {
            }
    }

    /// <summary>
    /// Selects elements that carry an entity of the mark schema.
    /// </summary>
    public static ExtensibleStorageFilter StorageFilter = new(Guids.MarkStorageGuid);
}
