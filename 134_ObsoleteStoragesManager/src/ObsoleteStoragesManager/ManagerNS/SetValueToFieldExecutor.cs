using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace ObsoleteStoragesManager.ManagerNS
{
    /// <summary>
    /// Writes a value read from an old schema's field into the field of the same name on the new
    /// entity, typed as T; a field with a spec is written in the unit it was read in.
    /// </summary>
    public class SetValueToFieldExecutor<T> : ISetValueToFieldExecutor
    {
        public void Execute(Entity newEntity, Field field, object context,
            ForgeTypeId unitTypeId)
        {
            if (string.IsNullOrEmpty(unitTypeId?.TypeId))
                newEntity.Set(field.FieldName, (T)context);
            else
                newEntity.Set(field.FieldName, (T)context, unitTypeId);
        }
    }
}
