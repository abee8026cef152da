/*
 * Attaches a profile's width and side to the profile element through extensible storage, and reads
 * them back as a ProfileInfo. Set and Get are a pair that both pass feet as the unit for the
 * length field, and Clear removes the entity.
 */
using System;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

using PasteCurb.Common.DTOClasses;

namespace PasteCurb.Entities.Storages
{
    public class RailingProfileStorage
    {
        private static readonly Guid _schemaId = new Guid("a78b07e8-bb75-40c3-8253-9da9de6e6b3c");
        public static Guid Guid => _schemaId;

        private static Schema GetSchema()
        {
            Schema schema = Schema.Lookup(_schemaId);
            if (schema == null || !schema.IsValidObject) schema = CreateSchema();

            return schema;
        }

        public static Schema CreateSchema()
        {
            var schemaBuilder = new SchemaBuilder(_schemaId);
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
            schemaBuilder.SetSchemaName("CurbProfileInfo");

            // A double field needs a spec before it can be read or written with units, and Length
            // lets Width go through UnitTypeId.Feet.
            schemaBuilder.AddSimpleField("Width", typeof(double))
                .SetSpec(SpecTypeId.Length);

            schemaBuilder.AddSimpleField("Side", typeof(int));

            return schemaBuilder.Finish();
        }

        public static void Set(Element profile, ProfileInfo profileInfo)
        {
            var workEntity = new Entity(GetSchema());
            // Feet are Revit's internal length unit, so Width is stored with no scaling.
            workEntity.Set("Width", profileInfo.Width, UnitTypeId.Feet);
            workEntity.Set("Side", (int) profileInfo.Side);

            profile.SetEntity(workEntity);
        }

        public static ProfileInfo Get(Element profile)
        {
            Schema schema = GetSchema();
            Entity entity = profile.GetEntity(schema);

            // A profile without an entity gives null, so callers must check before using the width
            // or side.
            if (!IsValid(entity)) return null;

            double width = entity.Get<double>("Width", UnitTypeId.Feet);
            // The cast does not check the range: an int with no matching ProfileSide member comes
            // back as that raw value.
            var side = (Common.Enumerations.ProfileSide) entity.Get<int>("Side");

            return new ProfileInfo(width, side);
        }

        public static void Clear(Element elem)
        {
            Schema schema = GetSchema();
            elem.DeleteEntity(schema);
        }

        private static bool IsValid(Entity entity)
        {
            return entity != null && entity.IsValid() && entity.IsValidObject;
        }
    }
}
