using Autodesk.Revit.DB.ExtensibleStorage;
using System;

/// <summary>
/// Holds a schema and data-storage GUID pair for a second storage schema; none of them are read
/// here.
/// </summary>
internal static class StorageGuids2
{
    private static Schema _schemaBuilder;
    private static Guid _schemaGuid = new Guid("687DA376-60C6-4AA6-A3AB-513073F73FB1");
    private static Guid _dataStorageGuid = new Guid("31A40FB9-F82B-46C2-BB3E-1C75838FD1F1");
}
