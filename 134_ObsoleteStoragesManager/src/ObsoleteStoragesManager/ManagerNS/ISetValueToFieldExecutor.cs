/*
 * Contract for writing a value into one field of an extensible-storage Entity, given a context
 * object and a unit ForgeTypeId.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace ObsoleteStoragesManager.ManagerNS; 

public interface ISetValueToFieldExecutor
{
    void Execute(Entity newEntity, Field field, object context,
        ForgeTypeId unitTypeId);
}
