using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Linq;

namespace ColorAnalyseCommonSchemas.Entities.ExtensibleStorages
{
    /// <summary>
    /// Хранилище ExtensibleModel для сущностей, которые являются элементами ColorAnalyse.
    /// </summary>
    public class ColorIdentityStorage
    {
        /// <summary>
        /// Refreshed on every GetSchema access. Save and Get rely on that access having run first.
        /// </summary>
        private Schema schema;

        /// <summary>
        /// GUID для 2024 ревита.
        /// </summary>
        private static Guid guid_2024 = new Guid("d00c8372-1415-4a4b-8d91-d8b1f23fd9ff");
        /// <summary>
        /// GUID для пред-2024 ревита.
        /// </summary>
        private static Guid guid = new Guid("d00c8372-1415-4a4b-8d91-d8b1f23fd9fb");
        /// <summary>
        /// Этот GUID предназначен для ревита 2024+.
        /// </summary>
        public static Guid Guid_2024 => guid_2024;
        /// <summary>
        /// Этот GUID предназначен для ревита 2023-.
        /// </summary>
        public static Guid Guid => guid;
        /// <summary>
        /// Поиск и получение схемы.
        /// </summary>
        private Schema GetSchema
        {
            // Looks up the pre-2024 Guid only. Guid_2024 is used here just as the target in the
            // GUID mapping list.
            get
            {
                schema = Schema.Lookup(Guid);

                if (schema is null || !schema.IsValidObject)
                    CreateSchema();
                return schema;
            }
        }
        /// <summary>
        /// Создает новую схему.
        /// </summary>
        private void CreateSchema()
        {
            // A schema's fields are fixed once it exists under a GUID. Changing fields or the name
            // here needs a new GUID, or documents already holding the old schema will not match.
            SchemaBuilder schemaBuilder = new SchemaBuilder(Guid);
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
            schemaBuilder.SetSchemaName("ColorIdentityStorage");

            // The field name "RangeId" must stay identical in Save and Get.
            schemaBuilder.AddSimpleField("RangeId", typeof(ElementId));

            schema = schemaBuilder.Finish();
        }
        /// <summary>
        /// Сохраняет данные о связи между 3д моделью и диапазоном в хранилище объекта модели.
        /// </summary>
        public void Save(Element elem, ElementId elemId)
        {
            _ = GetSchema;
            Entity entity = new Entity(schema);
            entity.Set("RangeId", elemId);
            elem.SetEntity(entity);

        }
        /// <summary>
        /// Получает данные о связи между 3д моделью и диапазоном в хранилище объекта модели.
        /// </summary>
        /// <param name="elem">экземпляр 3-д модели DirectShape.</param>
        public ElementId Get(Element elem)
        {
            _ = GetSchema;
            Entity entity = elem.GetEntity(schema);
            // An element without this entity gives InvalidElementId instead of throwing.
            if (!IsEntityValid(entity))
                return ElementId.InvalidElementId;
            return entity.Get<ElementId>("RangeId");
        }
        /// <summary>
        /// Проверяет валидность сущности.
        /// </summary>
        private bool IsEntityValid(Entity entity)
        {
            return entity != null && entity.IsValidObject && entity.IsValid() && (entity.Schema is object);
        }
    }
}
