/*
 * Stores and reads arbitrary objects as JSON text in Revit extensible storage, on a given element
 * or, when the element is null, on the project information element. Both methods find a schema by
 * matching its name against every schema currently loaded. When no name matches, saving builds a
 * schema with the given GUID and one string field, and loading returns the type's default, which
 * it also returns when any step fails.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System.Linq;
using Newtonsoft.Json;

namespace PluginLib.Utils
{
    public static class ExtensibleStorageHelper
    {
        
        /// <summary>
        /// Получить сохраненные данные.
        /// </summary>
        /// <typeparam name="T">Тип возвращаемого объекта</typeparam>
        /// <param name="doc">Документ</param>
        /// <param name="storageName">Имя схемы</param>
        /// <param name="fieldName">Имя поля</param>
        /// <param name="el">Элемент. Если равен null, информация будет получена из параметров проекта</param>
        /// <returns>Объект</returns>
        public static T LoadFromStorage<T>(this Document doc, string storageName, string fieldName, Element el = null)
        {
            try
            {
                // The match is by name only, so a schema with this name is used whatever GUID it
                // was created with.
                var schema = Schema.ListSchemas().FirstOrDefault(a => a.SchemaName == storageName);
                if (schema != null)
                {
                    Entity ent = null;
                    if (el == null)
                    {
                        ent = doc.ProjectInformation.GetEntity(schema);
                    }
                    else
                    {
                        ent = el.GetEntity(schema);
                    }

                    // The field holds the JSON string written by SaveToStorage. The field lookup,
                    // the read and the deserialization all sit inside the try, so any exception
                    // they throw ends up in the catch below.
                    var json = ent.Get<string>(schema.GetField(fieldName));
                    var data = JsonConvert.DeserializeObject<T>(json, new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    });
                    return data;
                }
            }
            catch (Exception)
            {
                // Failures are only logged with the schema, field and element id, never rethrown.
                // Callers get default(T), for example null for a class or 0 for int, the same
                // result as when no schema matched.
                Log.LogWarning($"Схема: {storageName}\nПоле {fieldName}\nЭлемент id: {el?.Id}\nw: {el}", string.Empty);
            }

            return default;
        }

        
        /// <summary>
        /// Сохранить данные в ExtensibleStorage.
        /// </summary>
        /// <typeparam name="T">Тип сохраняемого объекта</typeparam>
        /// <param name="doc">Документ</param>
        /// <param name="storageName">Имя схемы</param>
        /// <param name="fieldName">Имя поля</param>
        /// <param name="dataForSave">Объект сохранения</param>
        /// <param name="el">Элемент. Если равен null, информация будет сохранена в параметры проекта</param>
        public static void SaveToStorage<T>(this Document doc, string storageName, string fieldName, T dataForSave,
            Element el, Guid guid)
        {
            var schems = Schema.ListSchemas();
            try
            {
                var schema = schems.FirstOrDefault(a => a.SchemaName == storageName);
                if (schema == null)
                {
                    // The guid is used only here, when no schema with this name exists yet, and
                    // the new schema gets exactly one simple string field.
                    var schemaBuilder = new SchemaBuilder(guid);
                    schemaBuilder.SetSchemaName(storageName);
                    schemaBuilder.AddSimpleField(fieldName, typeof(string));
                    schema = schemaBuilder.Finish();
                }

                // A fresh entity is built on every save, so setting it replaces whatever was
                // stored under this schema on the target with just this one field value.
                var ent = new Entity(schema);
                var jsondata = JsonConvert.SerializeObject(dataForSave);

                ent.Set(schema.GetField(fieldName), jsondata);
                if (el == null)
                {
                    // Writing an entity changes the document, so, as with any Revit model change,
                    // the call has to run inside an open transaction.
                    doc.ProjectInformation.SetEntity(ent);
                }
                else
                {
                    el.SetEntity(ent);
                }
            }
            catch (Exception e)
            {
                // Unlike loading, a failed save is rethrown as a new Exception whose message
                // carries the element id and the original exception text.
                throw new Exception($"Не удалось сохранить данные\nЭлемент Id: {el?.Id}\nException: {e}");
            }
        }
    }
}
