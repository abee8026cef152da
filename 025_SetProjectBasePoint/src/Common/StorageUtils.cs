/*
 * Looks up the extensible-storage schema registered under one fixed GUID and returns
 * Schema.Lookup's result, which is null if no such schema exists.
 */
using Autodesk.Revit.DB.ExtensibleStorage;

namespace SetProjectBasePoint.Common
{
    public static class StorageUtils
    {
        private const string SLABCONTOURSGUID = "aa82f784-f3a4-4e35-b298-06a80d018987";

        public static Schema GetExistingStorage()
        {
            var guid = SLABCONTOURSGUID;
            Schema storage;
            storage = Schema.Lookup(new System.Guid(guid));
            return storage;
        }
    }
}
