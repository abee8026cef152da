/*
 * The constructor makes sure an extensible-storage schema exists in the document and then stores a
 * freshly generated identifier string on the project information element. A null or invalid
 * document leaves everything unchanged.
 */
using System;

internal sealed class SchemaInitializer
{
	public SchemaInitializer(Autodesk.Revit.DB.Document doc)
	{
		bool flag = doc == null;
		if (flag)
		{
			return;
		}

		bool flag2 = !doc.IsValidObject;
		if (flag2)
		{
			return;
		}

		Autodesk.Revit.DB.ExtensibleStorage.Schema schema = Autodesk.Revit.DB.ExtensibleStorage.Schema.Lookup(SchemaIds.adh);
		if (schema == null)
		{
			// Creating the schema runs in its own transaction; errors here are not caught, and
			// finally disposes the transaction however the block exits.
			Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(doc);
			try
			{
				transaction.Start(StringDecoder.aza(117543029));
				Autodesk.Revit.DB.ExtensibleStorage.SchemaBuilder schemaBuilder = new Autodesk.Revit.DB.ExtensibleStorage.SchemaBuilder(SchemaIds.adh);
				schemaBuilder.SetReadAccessLevel(Autodesk.Revit.DB.ExtensibleStorage.AccessLevel.Public);
				// Ten string fields are added, named with the same prefix followed by 0 through 9.
				for (int i = 0; i < 10; i++)
				{
					schemaBuilder.AddSimpleField(StringDecoder.aza(117543018) + i.ToString(), typeof(string));
				}
				schemaBuilder.SetSchemaName(StringDecoder.aza(117543509));
				schema = schemaBuilder.Finish();
				transaction.Commit();
			}
			finally
			{
				transaction.Dispose();
			}
		}

		try
		{
			// The entity is written in a second transaction, replacing any entity of this schema
			// already on ProjectInformation; every exception here is swallowed.
			Autodesk.Revit.DB.Transaction transaction2 = new Autodesk.Revit.DB.Transaction(doc);
			try
			{
				transaction2.Start(StringDecoder.aza(117543331));
				Autodesk.Revit.DB.ExtensibleStorage.Entity entity = new Autodesk.Revit.DB.ExtensibleStorage.Entity(schema);
				Autodesk.Revit.DB.ExtensibleStorage.Field field = schema.GetField(StringDecoder.aza(117543314));
				string text = Guid.NewGuid().ToString().Replace(StringDecoder.aza(117543861), string.Empty).ToLower();
				entity.Set<string>(field, text);
				doc.ProjectInformation.SetEntity(entity);
				transaction2.Commit();
			}
			finally
			{
				transaction2.Dispose();
			}
		}
		catch (Exception)
		{
		}
	}
}
