using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using AssemblyContentParameterSettings.Common;

namespace TreeAreaOutline.StorageUtils
{
    /// <summary>
    /// What a planting region (a filled region this tool drew) keeps about itself: the plants it
    /// outlines, its assembly, the kind of its comment with the custom text, and whether it shows
    /// holes. It is the planting region storage that the assembly content settings read
    /// (<see cref="PlantingRegionStorage"/>, its comment kind in <see cref="Constants.FieldName"/>).
    /// Writers change one entity field by field, so the caller must have a transaction open.
    /// </summary>
    public static class FilledRegionStorage
    {
        private const string PlantsField = "Plants";
        private const string AssemblyField = "Assembly";
        private const string CustomTextField = "CustomText";
        private const string WithHolesField = "WithHoles";

        public static Guid GetStorageGuid()
        {
            return new Guid(PlantingRegionStorage.ASMBLPARAMETERSTORAGEGUID_2020);
        }

        /// <summary>
        /// The schema, built and registered when toCreate is set and it is not there yet.
        /// </summary>
        private static Schema GetSchema(bool toCreate)
        {
            var schema = Schema.Lookup(GetStorageGuid());
            if (schema == null && toCreate)
            {
                var builder = new SchemaBuilder(GetStorageGuid());
                builder.SetReadAccessLevel(AccessLevel.Public);
                builder.AddArrayField(PlantsField, typeof(ElementId));
                builder.AddSimpleField(AssemblyField, typeof(ElementId));
                builder.AddSimpleField(Constants.FieldName, typeof(string));
                builder.AddSimpleField(CustomTextField, typeof(string));
                builder.AddSimpleField(WithHolesField, typeof(bool));
                builder.SetSchemaName("PlantingRegion");
                schema = builder.Finish();
            }

            return schema;
        }

        /// <summary>
        /// The region's entity to write into: the one it has, or a new one.
        /// </summary>
        private static Entity GetEntityToWrite(Element region, bool toCreate)
        {
            var schema = GetSchema(toCreate);
            if (schema == null)
            {
                return null;
            }

            var entity = region.GetEntity(schema);
            return entity.IsValid() ? entity : new Entity(schema);
        }

        /// <summary>
        /// The region's entity to read, or null when it has none.
        /// </summary>
        private static Entity GetEntityToRead(Element region)
        {
            var schema = GetSchema(false);
            if (schema == null || region == null)
            {
                return null;
            }

            var entity = region.GetEntity(schema);
            return entity.IsValid() ? entity : null;
        }

        public static void StoragePlantsToFilledRegion(Document doc, Element region, List<ElementId> plantIds, bool toCreate)
        {
            var entity = GetEntityToWrite(region, toCreate);
            if (entity != null)
            {
                entity.Set<IList<ElementId>>(PlantsField, plantIds.ToList());
                region.SetEntity(entity);
            }
        }

        public static List<ElementId> GetPlantsFromFilledRegion(Document doc, Element region)
        {
            var entity = GetEntityToRead(region);
            return entity == null ? new List<ElementId>() : entity.Get<IList<ElementId>>(PlantsField).ToList();
        }

        /// <summary>
        /// Gives the new region the plants of the old one (the region an edit replaces).
        /// </summary>
        public static void CopyStoragePlants(Document doc, Element fromRegion, Element toRegion)
        {
            StoragePlantsToFilledRegion(doc, toRegion, GetPlantsFromFilledRegion(doc, fromRegion), true);
        }

        public static void StorageWithHolesFlag(Document doc, Element region, bool withHoles, bool toCreate)
        {
            var entity = GetEntityToWrite(region, toCreate);
            if (entity != null)
            {
                entity.Set(WithHolesField, withHoles);
                region.SetEntity(entity);
            }
        }

        /// <summary>
        /// A region that never stored the flag shows its holes.
        /// </summary>
        public static bool GetWithHolesFlagFromFilledRegion(Document doc, Element region)
        {
            var entity = GetEntityToRead(region);
            return entity == null || entity.Get<bool>(WithHolesField);
        }

        /// <summary>
        /// Stores the region's assembly with the kind of its comment.
        /// </summary>
        public static void StorageAssemblyToFilledRegion(Document doc, Element region, ElementId assemblyId, string commentTypeName, string customText, bool toCreate)
        {
            var entity = GetEntityToWrite(region, toCreate);
            if (entity != null)
            {
                entity.Set(AssemblyField, assemblyId);
                entity.Set(Constants.FieldName, commentTypeName);
                entity.Set(CustomTextField, customText);
                region.SetEntity(entity);
            }
        }

        public static ElementId GetAssemblyFromFilledRegion(Document doc, Element region)
        {
            var entity = GetEntityToRead(region);
            return entity?.Get<ElementId>(AssemblyField) ?? ElementId.InvalidElementId;
        }

        public static void StorageCommentTypeToFilledRegion(Document doc, Element region, string commentTypeName, string customText, bool toCreate)
        {
            var entity = GetEntityToWrite(region, toCreate);
            if (entity != null)
            {
                entity.Set(Constants.FieldName, commentTypeName);
                entity.Set(CustomTextField, customText);
                region.SetEntity(entity);
            }
        }

        /// <summary>
        /// The stored kind of the region's comment (empty when none is stored), and its custom text.
        /// </summary>
        public static string GetCommentTypeFromFilledRegion(Document doc, Element region, out string customText)
        {
            var entity = GetEntityToRead(region);
            customText = entity?.Get<string>(CustomTextField) ?? string.Empty;
            return entity?.Get<string>(Constants.FieldName) ?? string.Empty;
        }
    }
}
