using Autodesk.Revit.DB.ExtensibleStorage;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class StorageFilterProvider
    : ILineWriter
{
    private readonly ExtensibleStorageFilter _extensibleStorageFilter;

    /// <summary>
    /// The filter is fixed at construction, so it matches only elements carrying data for the
    /// schema GetSchemaGuid returns at that time.
    /// </summary>
    public StorageFilterProvider()
    {
        _extensibleStorageFilter = new ExtensibleStorageFilter(GetSchemaGuid());
    }
}
