/*
 * Stores one XYZ position per element in an extensible-storage schema with public read and write
 * access, and reads it back. GetSchema or CreateSchema must run first, because SetEntity and
 * GetPosition use the cached _schema and would fail while it is null.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;

namespace RampArrow
{
    public static class DirectShapeExtensibleStorage
    {
        static Schema _schema = null;
        public static Schema GetSchema()
            {
                // Lookup returns null when the schema is not registered, and that null overwrites
                // any value cached earlier.
                _schema = Schema.Lookup(new Guid(Data.DirectShapeSchemaGUID));
            return _schema;
        }

        public static void CreateSchema()
        {
            SchemaBuilder builder = new SchemaBuilder(new Guid(Data.DirectShapeSchemaGUID));
            builder.SetReadAccessLevel(AccessLevel.Public);
            builder.SetWriteAccessLevel(AccessLevel.Public);
            builder.SetSchemaName(nameof(RampArrow));

            builder.AddSimpleField("PositionFieldName", typeof(XYZ)).SetUnitType(UnitType.UT_Length);

            _schema = builder.Finish();
        }

        public static void SetEntity(
            Element elem,
            XYZ newPosition)
        {
            var entity = new Entity(_schema);

            Field field = _schema.GetField("PositionFieldName");
            // Writing and reading with the same display unit keeps the round trip consistent.
            entity.Set(field, newPosition, DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES);
            elem.SetEntity(entity);
        }

        public static XYZ GetPosition(Element elem)
        {
            var entity = elem.GetEntity(_schema);
            Field field = _schema.GetField("PositionFieldName");
            return entity.Get<XYZ>(field, DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES);
        }
    }
}
