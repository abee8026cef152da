/*
 * Stores cross-line records for a Revit project in extensible storage. Save creates a DataStorage
 * element holding a main-schema entity (view id, line endpoints, text note ids, ids read from the
 * curves, text note positions). It then creates a second DataStorage whose additional-data entity
 * points back at the first by id. SetNewDataForExistingCrossLine later finds a stored record by
 * view and endpoints and overwrites its id lists and positions. Both schemas are looked up by GUID
 * and built only when absent, and every call creates or modifies elements, so it must run inside
 * an open transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace ML.Entities.CrossLine
{
    public class RevitProjectCrossLineStorage : IProjectCrossLineStorage {
        /// <summary>
        /// Идентефикатор схемы для хранения информации о линии сопряжения.
        /// </summary>
        private readonly Guid _schemaGuid = new Guid("43B08925-102D-4072-ADC0-A3039876AF87");

        /// <summary>
        /// GUID of the second schema, whose entities sit on their own DataStorage elements and link
        /// to a main record through _ParentDataStorageId.
        /// </summary>
        private readonly Guid _additionalDataSchemaGuid = new Guid("C7F2AA1F-9FAA-4001-9B52-9880F9E75B8A");
        
        public RevitProjectCrossLineStorage()
        {
        }

        /// <summary>
        /// A fresh DataStorage is created on every call, so saving the same line twice leaves two
        /// records rather than replacing one. XYZ fields declared with the length spec must be
        /// written with a unit, and UnitTypeId.Feet keeps the values in Revit's internal feet.
        /// </summary>
        public void Save(
            View view, 
            Line line, 
            IList<ElementId> textNotesIds,
            IEnumerable<ModelCurve> isogypsums,
            XYZ viewDirection
        )
        {
            var doc = view.Document;
            
            // Создаем объект для хранения информации
            var dataStorage = DataStorage.Create(doc);

            // Получаем схему
            var schema = Schema.Lookup(_schemaGuid) ?? CreateSchema();
            
            // Создаем сущность
            var entity = new Entity(schema);
            
            // Сохраняем Id вида
            entity.Set("_view_", view.Id);
            
            // Сохраняем линию
            entity.Set("_line_from", line.GetEndPoint(0), UnitTypeId.Feet);
            entity.Set("_line_to",  line.GetEndPoint(1), UnitTypeId.Feet);
            
            // Сохраняем большую отметку
            entity.Set("_bigElevations", textNotesIds);
            
            // Сохраняем изогипсы
            entity.Set("_IsogypsumsIds", GetLineElementIds(isogypsums));
            
            // Сохраняем положение большой отметки
            try
            {
                // GetTextNotesPositions throws if any id does not resolve to an element with a
                // point location. The empty catch then leaves this field unset, while the rest of
                // the entity is still saved.
                entity.Set("_bigElevationsPositions", GetTextNotesPositions(textNotesIds, view.Document),UnitTypeId.Feet);
            }
            catch
            {
                // ignored
            }

            // Сохраняем данные и Id в линию
            dataStorage.SetEntity(entity);

            SaveAdditionalData(
                doc, 
                dataStorage.Id, 
                viewDirection
            );
        }

        /// <summary>
        /// Scans every DataStorage carrying the main schema and takes the first whose view id
        /// equals view.Id and whose stored start and end points match the line's endpoints within
        /// Revit's tolerance. The points are compared in order, so a reversed line does not match.
        /// If nothing matches, the method returns with no change, and the view direction record is
        /// never touched here.
        /// </summary>
        public void SetNewDataForExistingCrossLine(
            View view, 
            Line line, 
            IList<ElementId> textNotesIds,
            IEnumerable<ModelCurve> isogypsums
        )
        {
            var doc = view.Document;
            var schema = Schema.Lookup(new Guid("43B08925-102D-4072-ADC0-A3039876AF87"));
            var lineIds = new FilteredElementCollector(doc)
                .OfClass(typeof(DataStorage))
                .WherePasses(
                    new ExtensibleStorageFilter(
                        new Guid("43B08925-102D-4072-ADC0-A3039876AF87")
                    )
                )
                .ToList();

            Element lineElement = null;

            Entity entity;
            
            foreach (var id in lineIds)
            {
                entity = id.GetEntity(schema);
                
                // GetEntity yields an entity without a schema when the element holds no data for
                // it; such elements are skipped.
                if(entity.Schema == null)
                    continue;

                if(!entity.Get<ElementId>("_view_").Equals(view.Id))
                    continue;

                if(!entity.Get<XYZ>("_line_from", UnitTypeId.Feet).IsAlmostEqualTo(line.GetEndPoint(0)))
                    continue;

                if(!entity.Get<XYZ>("_line_to",   UnitTypeId.Feet).IsAlmostEqualTo(line.GetEndPoint(1)))
                    continue;
                
                lineElement = id;
                break;
            }


            if (lineElement == null)
                return;
                
            entity = lineElement.GetEntity(schema);
            
            entity.Set("_bigElevations", textNotesIds);
            entity.Set("_IsogypsumsIds", GetLineElementIds(isogypsums));
            
            try
            {
                entity.Set("_bigElevationsPositions", GetTextNotesPositions(textNotesIds, view.Document), UnitTypeId.Feet);
            }
            catch
            {
                // ignored
            }
            
            // Changes to an Entity are not stored until it is set back on the element.
            lineElement.SetEntity(entity);
        }

        /// <summary>
        /// Maps each id to its element's LocationPoint in input order, so the positions line up
        /// index for index with _bigElevations.
        /// </summary>
        private IList<XYZ> GetTextNotesPositions(IList<ElementId> textNotesIds, Document doc)
        {
            return textNotesIds
                .Select(id => doc.GetElement(id))
                .Select(e => e.Location as LocationPoint)
                .Select(l => l.Point).ToList();
        }
        
        /// <summary>
        /// Called only when Schema.Lookup finds no schema under _schemaGuid. Field names here must
        /// match the strings used by Save and SetNewDataForExistingCrossLine. Once a schema with
        /// this GUID exists, its layout cannot be changed by editing this builder.
        /// </summary>
        private Schema CreateSchema()
        {
            var schemaBuilder = new SchemaBuilder(_schemaGuid);

            schemaBuilder.SetSchemaName("ElevationLine");
            
            schemaBuilder.AddSimpleField("_view_", typeof (ElementId));
            
            schemaBuilder.AddSimpleField("_line_from", typeof(XYZ))
                .SetSpec(SpecTypeId.Length);
            schemaBuilder.AddSimpleField("_line_to", typeof(XYZ))
                .SetSpec(SpecTypeId.Length);

            schemaBuilder.AddArrayField("_bigElevations", typeof(ElementId));
            schemaBuilder.AddArrayField("_IsogypsumsIds", typeof(ElementId));
            
            schemaBuilder.AddArrayField("_bigElevationsPositions", typeof(XYZ))
                .SetSpec(SpecTypeId.Length);
            
            
            var schema = schemaBuilder.Finish();

            return schema;
        }
        
        /// <summary>
        /// Besides the parent id and view direction, this schema declares ten string fields that
        /// SaveAdditionalData never fills, so they keep their defaults.
        /// </summary>
        private Schema CreateAdditionalDataSchema()
        {
            var schemaBuilder = new SchemaBuilder(_additionalDataSchemaGuid);

            schemaBuilder.SetSchemaName("AdditionalDataCrossLineElevations");
            
            schemaBuilder.AddSimpleField("_ParentDataStorageId", typeof (ElementId));
            schemaBuilder.AddSimpleField("_viewDirection", typeof (XYZ))
                .SetSpec(SpecTypeId.Length);
            schemaBuilder.AddSimpleField("_ML_Минимальная_отметка_Level", typeof (string));
            schemaBuilder.AddSimpleField("_ML_Максимальная_отметка_Level", typeof (string));
            schemaBuilder.AddSimpleField("_ML_Высота_Level", typeof (string));
            schemaBuilder.AddSimpleField("_ML_Ширина_Level", typeof (string));
            schemaBuilder.AddSimpleField("_ML_Ширина_с_изоляцией_Level", typeof (string));
            schemaBuilder.AddSimpleField("_ML_Уставки_срабатывания_Level", typeof (string));
            schemaBuilder.AddSimpleField("_ML_Расчетный_адрес_Level", typeof (string));
            schemaBuilder.AddSimpleField("_ML_ИД_Рабочего_места_Level", typeof (string));
            schemaBuilder.AddSimpleField("_ML_Номер_задания_Level", typeof (string));
            schemaBuilder.AddSimpleField("_ML_Дополнительное_поле_Level", typeof (string));

            var schema = schemaBuilder.Finish();

            return schema;
        }
        
        public void SaveAdditionalData(Document doc, ElementId parentDataStorageId, XYZ viewDirection)
        {
            // Создаем объект для хранения информации
            var dataStorage = DataStorage.Create(doc);

            // Получаем схему
            var schema = Schema.Lookup(_additionalDataSchemaGuid) ?? CreateAdditionalDataSchema();
            
            // Создаем сущность
            var entity = new Entity(schema);
            
            entity.Set("_ParentDataStorageId", parentDataStorageId);
            entity.Set("_viewDirection", viewDirection, UnitTypeId.Feet);
            
            // Сохраняем данные и Id в линию
            dataStorage.SetEntity(entity);
        }
        
        /// <summary>
        /// Reads the _anyId element id from each curve's entity under another schema. Curves
        /// without that entity are dropped, as are repeated ids, so three curves pointing at one id
        /// yield a single entry. If that schema is not registered in the session, the result is
        /// empty.
        /// </summary>
        private static IList<ElementId> GetLineElementIds(IEnumerable<ModelCurve> lines)
        {
            var scheemaGuid = new Guid("C7F7A391-3E2A-44B5-9C61-C901B5ED9861");
            var ids = lines
                .Select(l =>
                {
                    var schema = Schema.Lookup(scheemaGuid);
                    
                    if(schema == null)
                        return ElementId.InvalidElementId;
                    
                    var entity = l.GetEntity(schema);
                    
                    if(entity == null || entity.IsValid() == false)
                        return ElementId.InvalidElementId;

                    return entity.Get<ElementId>("_anyId");
                })
                .Where(id => id != ElementId.InvalidElementId)
                .Distinct()
                .ToList();

            return ids;
        }
    }
}
