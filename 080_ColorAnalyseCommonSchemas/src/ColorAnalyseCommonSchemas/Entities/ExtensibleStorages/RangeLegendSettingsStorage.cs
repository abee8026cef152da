/*
 * Persists one LegendSettings per document as an extensible-storage entity on a DataStorage
 * element, under the schema with the 2024 legend GUID. SaveSettings opens its own transaction,
 * reuses or creates the DataStorage and overwrites its entity. GetRangeSettings reads the same
 * fields back and falls back to LegendSettings.GetDefault when nothing usable is stored. The
 * material tag is stored as an ElementId and returned as a UniqueId. HasLeader is not stored; the
 * constructor recomputes it from Style.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using ColorAnalyseCommonSchemas.IoCContainerNS;
using System;
using System.Linq;

namespace ColorAnalyseCommonSchemas.Entities.ExtensibleStorages
{
    public class RangeLegendSettingsStorage
    {
        /// <summary>
        /// Shared by all calls and reassigned from Schema.Lookup every time, so an invalidated
        /// schema object is not kept.
        /// </summary>
        private static Autodesk.Revit.DB.ExtensibleStorage.Schema schema;

        //variables
        private static Guid guid = new Guid(Entities.ExtensibleStorages.InitialSchemaStorageNS.ProjectGuid.RangeLegendSettingsStorageGuid_2024);

        private static Autodesk.Revit.DB.ExtensibleStorage.Schema GetSchema()
        {
            schema = Autodesk.Revit.DB.ExtensibleStorage.Schema.Lookup(guid);
            if (schema == null || !schema.IsValidObject)
                CreateSchema();
            return schema;
        }

        private static void CreateSchema()
        {
            SchemaBuilder sb = new SchemaBuilder(guid);
            sb.SetReadAccessLevel(AccessLevel.Public);
            sb.SetWriteAccessLevel(AccessLevel.Public);
            sb.SetSchemaName("LegendSettingsExtensiveStorage");
            // These length-spec fields are written and read with UnitTypeId.Feet on both sides, so
            // the values round-trip without conversion.
            sb.AddSimpleField("Width", typeof(double)).SetSpec(SpecTypeId.Length);
            sb.AddSimpleField("Height", typeof(double)).SetSpec(SpecTypeId.Length);
            sb.AddSimpleField("Gap", typeof(double)).SetSpec(SpecTypeId.Length);
            sb.AddSimpleField("DistToTag", typeof(double)).SetSpec(SpecTypeId.Length);
            sb.AddSimpleField("MatTagId", typeof(ElementId));
            // Style is kept as its enum integer and cast back on read.
            sb.AddSimpleField("Style", typeof(int));
            schema = sb.Finish();
        }

        public static void SaveSettings(Autodesk.Revit.DB.Document doc, LegendSettings legend)
        {
            // Opens a transaction itself, so it must be called where a new one can start. If
            // anything throws before Commit, disposing the transaction rolls the change back.
            using (Transaction trans = new Transaction(doc))
            {
                trans.Start(IoCContainer.ResolveMain<IMultilangTranslator>().Translate(MultilangManagerNS.MultiLangKey.TransactSaveRangeLegendSettings));
                schema = GetSchema();
                Entity entity = new Entity(schema);
                entity.Set("Width", legend.Width, UnitTypeId.Feet);
                entity.Set("Height", legend.Height, UnitTypeId.Feet);
                entity.Set("Gap", legend.Gap, UnitTypeId.Feet);
                entity.Set("DistToTag", legend.DistToTag, UnitTypeId.Feet);
                // A tag UniqueId that no longer resolves is saved as InvalidElementId.
                Element elem = doc.GetElement(legend.MatTagUniqueId);
                ElementId matId = IsValid(elem) ? elem.Id : ElementId.InvalidElementId;
                entity.Set("MatTagId", matId);
                entity.Set("Style", (int)legend.Style);
                // SetEntity replaces the previous entity of this schema, so repeated saves leave a
                // single record.
                GetDataStorage(doc).SetEntity(entity);
                trans.Commit();
            }
        }

        private static DataStorage GetDataStorage(Document doc)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            // Takes the first DataStorage carrying this schema. A new one is created only when
            // none exists, as on the first save, inside the caller's open transaction.
            DataStorage dataStorage = collector.OfClass(
                typeof(DataStorage)).WherePasses(new Autodesk.Revit.DB.ExtensibleStorage.ExtensibleStorageFilter(guid)).Cast<DataStorage>().FirstOrDefault();
            if (dataStorage != null)
                return dataStorage;
            return DataStorage.Create(doc);
        }

        public static LegendSettings GetRangeSettings(Document doc)
        {
            schema = GetSchema();
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            DataStorage dataStorage = collector.OfClass(
                typeof(DataStorage)).WherePasses(new Autodesk.Revit.DB.ExtensibleStorage.ExtensibleStorageFilter(guid)).Cast<DataStorage>().FirstOrDefault();
            // No storage yet, or an unreadable entity below, yields the defaults with no tag type.
            if (dataStorage == null)
                return LegendSettings.GetDefault(doc, string.Empty);
            Entity entity = dataStorage.GetEntity(schema);
            if (!IsValid(entity))
                return LegendSettings.GetDefault(doc, string.Empty);

            double width = entity.Get<double>("Width", UnitTypeId.Feet);
            double height = entity.Get<double>("Height", UnitTypeId.Feet);
            double gap = entity.Get<double>("Gap", UnitTypeId.Feet);
            double distToTag = entity.Get<double>("DistToTag", UnitTypeId.Feet);
            ElementId matTagId = entity.Get<ElementId>("MatTagId");
            int style = entity.Get<int>("Style");
            Element elem = doc.GetElement(matTagId);
            // A tag element deleted since the save comes back as an empty UniqueId.
            string matId = IsValid(elem) ? elem.UniqueId : string.Empty;
            return new LegendSettings((Misc.Style)style, width, height, gap, matId, distToTag);
        }

        private static bool IsValid(Element elem)
        {
            return elem != null && elem.IsValidObject;
        }

        private static bool IsValid(Entity entity)
        {
            return entity != null && entity.IsValidObject && entity.IsValid() && entity.Schema != null;
        }
    }
}
