using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using AssemblyContentParameterSettings.Common;

namespace TreeAreaOutline.StorageUtils
{
    /// <summary>
    /// What an assembly of plants keeps about its planting regions: the map of their ids (to their
    /// unique ids). It is the planting region assembly storage that the assembly content settings
    /// read (<see cref="PlantingRegionAssemblyStorage"/>, the map in <see cref="Constants.EntityFullName"/>).
    /// The caller must have a transaction open.
    /// </summary>
    public static class PlantingRegionAssembly
    {
        private static Schema GetSchema(bool toCreate)
        {
            var guid = new System.Guid(PlantingRegionAssemblyStorage.ASMBLPARAMETERSTORAGEGUID_2020);
            var schema = Schema.Lookup(guid);
            if (schema == null && toCreate)
            {
                var builder = new SchemaBuilder(guid);
                builder.SetReadAccessLevel(AccessLevel.Public);
                builder.AddMapField(Constants.EntityFullName, typeof(ElementId), typeof(string));
                builder.SetSchemaName("PlantingRegionAssembly");
                schema = builder.Finish();
            }

            return schema;
        }

        /// <summary>
        /// Adds the regions to the assembly's map.
        /// </summary>
        public static void StorageAssemblyFromRegion(Document doc, AssemblyInstance assembly, List<ElementId> regionIds, bool toCreate)
        {
            var schema = GetSchema(toCreate);
            if (schema == null || assembly == null)
            {
                return;
            }

            var entity = assembly.GetEntity(schema);
            if (!entity.IsValid())
            {
                entity = new Entity(schema);
            }

            var regions = new Dictionary<ElementId, string>(entity.Get<IDictionary<ElementId, string>>(Constants.EntityFullName));
            foreach (var regionId in regionIds)
            {
                regions[regionId] = doc.GetElement(regionId)?.UniqueId ?? string.Empty;
            }

            entity.Set<IDictionary<ElementId, string>>(Constants.EntityFullName, regions);
            assembly.SetEntity(entity);
        }

        /// <summary>
        /// Adds the region (the one an edit made) to the assembly's map.
        /// </summary>
        public static void UpdateStorageAssemblyFromRegion(Document doc, AssemblyInstance assembly, ElementId regionId, bool toCreate)
        {
            StorageAssemblyFromRegion(doc, assembly, new List<ElementId> { regionId }, toCreate);
        }
    }
}
