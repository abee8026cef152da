using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PasteRailing.Storages
{
    /// <summary>
    /// Attaches to a host element the list of unique ids of the railings placed on it.
    /// </summary>
    public class RailingIdentityStorageV2
    {
        public static readonly string Guid = "b4472583-7f09-46b5-bbf0-389fee2bb6b9";

        private readonly static Guid _guid = new Guid(Guid);

        /// <summary>
        /// Первоначальная схема для сохранения идентификаторов
        /// </summary>
        private static Schema GetRailingIdentifiersSchema()
        {
            Schema schema = Schema.Lookup(_guid);
            if (schema == null || !schema.IsValidObject)
            {
                schema = CreateSchema();
            }
            return schema;
        }
        /// <summary>
        /// Создать схему для хранения идентификаторов ограждений
        /// </summary>
        /// <returns>Схема идентификаторов</returns>
        private static Schema CreateSchema()
        {
            // начинаем строить схему для хранения идентификаторов ограждений
            SchemaBuilder schemaBuilder = new SchemaBuilder(_guid);

            // доступ на чтение
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            // доступ на запись
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
            // имя схемы
            schemaBuilder.SetSchemaName("RailingIdentifiersStorageForRailingPluginV2");
            schemaBuilder.AddArrayField("RailingIds", typeof(string));
            // заканчиваем построение схемы и возвращаем построенную схему
            Schema sc = schemaBuilder.Finish();
            return sc;
        }
        public static void Add(Element elem, IEnumerable<string> uniqueIds)
        {
            var schema = GetRailingIdentifiersSchema();
            var existingEntity = GetOrCreateEntity(elem, schema);
            var existingRailingIds = existingEntity.Get<IList<string>>("RailingIds").ToList();
            // Existing ids keep their order and duplicates are dropped, so adding the same
            // railings twice leaves the list unchanged; for example [a,b] plus [b,c] gives
            // [a,b,c].
            var addedIds = existingRailingIds.Concat(uniqueIds.Where(uniqueId => !existingRailingIds.Any(l => l == uniqueId))).ToList();
            existingEntity.Set<IList<string>>("RailingIds", addedIds);
            // The entity must be written back to the element; editing it alone changes nothing in
            // the document.
            elem.SetEntity(existingEntity);
        }
        public static IList<string> Get(Element elem)
        {
            var schema = GetRailingIdentifiersSchema();
            var entity = GetEntity(elem, schema);
            // An element that was never tagged gives an empty list, not null.
            var result = EntityIsNotValid(entity)
                ? new List<string>()
                : entity.Get<IList<string>>("RailingIds");
            return result;
        }
        /// <summary>
        /// Получить entity или создать новый, если получить является невалидным
        /// </summary>
        /// <param name="element">Элемент, к хранилищу которого нужно получить entity</param>
        /// <param name="schema">Схема-лого</param>
        /// <returns>Валидный entity</returns>
        private static Entity GetOrCreateEntity(Element element, Schema schema)
        {
            return GetEntity(element, schema) ?? CreateEntity(schema);
        }
        /// <summary>
        /// Получить entity. Метод проверяет его на валидность
        /// </summary>
        /// <param name="element">Элемент, к хранилищу которого нужно получить entity</param>
        /// <param name="schema">Схема-лого</param>
        /// <returns>Валидный entity или null</returns>
        private static Entity GetEntity(Element element, Schema schema)
        {
            var entity = element.GetEntity(schema);
            return EntityIsNotValid(entity) ? null : entity;
        }
        public static void Remove(IList<Element> elems)
        {
            var schema = GetRailingIdentifiersSchema();
            elems.ToList().ForEach(e =>
            {
                // Deleting the entity removes the schema from the element, so it no longer
                // passes IsRailingWallPluginElement.
                e.DeleteEntity(schema);
            });
        }
        public static bool IsRailingWallPluginElement(Element elem)
        {
            // The filter matches any element that has an entity of this schema, even one with an
            // empty id list.
            ElementFilter filter = new ExtensibleStorageFilter(_guid);
            var result = filter.PassesFilter(elem);
            return result;
        }
        private static Entity CreateEntity(Schema schema)
        {
            return new Entity(schema);
        }
        /// <summary>
        /// Проверяет entity на валидность - правильность
        /// </summary>
        /// <param name="entity">Проверяемый entity</param>
        /// <returns>Значение невалидности</returns>
        private static bool EntityIsNotValid(Entity entity)
        {
            // The null check has to come first, since the other checks read members of the entity.
            var result = entity == null || !entity.IsValidObject || !entity.IsValid() || entity.Schema == null;
            return result;
        }
    }
}
