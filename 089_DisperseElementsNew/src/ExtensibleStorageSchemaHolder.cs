using System;
using System.Collections.Generic;
using DisperseElementsNew.Common.Entities.Data.MultipleFamilies;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using static DisperseElementsNew.Common.ProjectGuid;

internal sealed class ExtensibleStorageSchemaHolder
{
    private static Schema schema;

    public ExtensibleStorageSchemaHolder()
    {
    }

    /// <summary>
    /// Derived from the shared project GUID constant, so the stored data and this schema stay tied
    /// to that identifier.
    /// </summary>
    private static Guid schemaGuid = new Guid(AdvancedScatterStorageGuid);

    [Serializable]
    private sealed class MultipleFamiliesPredicate
    {
        public static Func<MultipleFamiliesElement, bool> predicate;

        public static readonly MultipleFamiliesPredicate instance;

        static MultipleFamiliesPredicate()
        {
            instance = new MultipleFamiliesPredicate();
        }
    }

    private sealed class StorageData
    {
        public IList<double> doubleValues;

        public IList<int> intValues;
    }
}
