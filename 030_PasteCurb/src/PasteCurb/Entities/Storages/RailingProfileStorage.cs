/*
 * Keeps a profile's width and side on the profile element in an Extensible Storage entity and
 * rebuilds them as a ProfileInfo on read. Set and Get must agree with CreateSchema on field names
 * and units: width is a Length-spec double handled in feet, and side is the ProfileSide enum
 * stored as its int value.
 */
using System;
using PasteCurb.Common.DTOClasses;
using PasteCurb.Common.Enumerations;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace PasteCurb.Entities.Storages;

public class RailingProfileStorage
{
    private static readonly Guid _guid = new Guid("6D401103-A851-44CF-A1B8-7F0C0B5D897F");
    public static Guid Guid => _guid;

    private static Schema CurrentSchema()
    {
        Schema schema = Schema.Lookup(_guid);
        if (schema is null || !schema.IsValidObject) schema = CreateSchema();
        return schema;
    }

    public static Schema CreateSchema()
    {
        SchemaBuilder schemaBuilder = new SchemaBuilder(_guid);
        schemaBuilder.SetReadAccessLevel(AccessLevel.Application);
        schemaBuilder.SetWriteAccessLevel(AccessLevel.Application);
        // The name is shared with RailingTypeStorage; schemas are told apart by GUID, not by name.
        schemaBuilder.SetSchemaName("RailingProfile");
        // A double field with a spec needs a unit on every Set and Get, which is why both pass
        // UnitTypeId.Feet.
        schemaBuilder.AddSimpleField("pip_width", typeof(double)).SetSpec(SpecTypeId.Length);
        schemaBuilder.AddSimpleField("pip_profileSide", typeof(int));
        return schemaBuilder.Finish();
    }

    public static void Set(Element profile, ProfileInfo profileInfo)
    {
        Entity entity = new Entity(CurrentSchema());
        entity.Set("pip_width", profileInfo.Width, UnitTypeId.Feet);
        entity.Set("pip_profileSide", (int) profileInfo.Side);
        profile.SetEntity(entity);
    }

    public static ProfileInfo Get(Element profile)
    {
        Schema schema = CurrentSchema();
        Entity entity = profile.GetEntity(schema);
        // Returns null, not a default ProfileInfo, for a profile that was never set.
        if (!IsValid(entity)) return null;
        
        double width = entity.Get<double>("pip_width", UnitTypeId.Feet);
        // The int is cast back as stored, so ProfileSide members must keep their numbers for
        // existing entities to read the same side.
        ProfileSide side = (ProfileSide)entity.Get<int>("pip_profileSide");
        
        return new ProfileInfo(width, side);
    }
    
    public static void Clear(Element elem)
    {
        Schema schema = CurrentSchema();
        elem.DeleteEntity(schema);
    }

    private static bool IsValid(Entity entity)
    {
        return entity is not null && entity.IsValid() && entity.IsValidObject;
    }
}
