/*
 * Writes a newly generated identifier into the project information of a Revit document through
 * extensible storage, and first registers the schema if it does not exist yet. The constructor
 * does all the work, and the object keeps no state.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace PointCloudAnalyzer; // the point cloud tool's own classes: other parts hold global classes of the same names

internal sealed class ProjectGuidStore
{
    public ProjectGuidStore(Document doc)
    {
        if (doc == null) return;
        if (!doc.IsValidObject) return;

        var schema = Schema.Lookup(IdentifierGuids.RefreshHandlerGuid);

        if (schema == null)
        {
            using (var t = new Transaction(doc))
            {
                t.Start("Create watermark schema");

                var builder = new SchemaBuilder(IdentifierGuids.RefreshHandlerGuid);
                builder.SetReadAccessLevel(AccessLevel.Public);

                // The schema gets ten string fields, secretField0 to secretField9, and the code
                // below writes only secretField0.
                for (int i = 0; i < 10; i++)
                {
                    builder.AddSimpleField("secretField" + i, typeof(string));
                }
                builder.SetSchemaName("HookupCreate");

                schema = builder.Finish();

                t.Commit();
            }
        }

        try
        {
            using (var t = new Transaction(doc))
            {
                t.Start("Set Watermark");

                Entity entity = new Entity(schema);

                Field secretField = schema.GetField("secretField0");

                // The value is a new GUID written as 32 lowercase hex digits with no dashes. Each
                // construction therefore replaces the entity stored for this schema with a
                // different value.
                string secretValue = Guid.NewGuid().ToString().Replace("-", string.Empty).ToLower();
                entity.Set(secretField, secretValue);

                doc.ProjectInformation.SetEntity(entity);

                t.Commit();
            }
        }
        catch (Exception) { }
    }
}
