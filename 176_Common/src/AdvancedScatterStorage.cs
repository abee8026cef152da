/*
 * Holds a schema field and the storage GUID parsed from a project constant when the type
 * initializes.
 */
using Autodesk.Revit.DB.ExtensibleStorage;

sealed class AdvancedScatterStorage
{
    private static Schema _schemaForMultipleFamilies;

    private static System.Guid _storageGuid = new(DisperseElementsNew.Common.ProjectGuid.AdvancedScatterStorageGuid_2024);
}
