/// <summary>
/// The schema of the ranges the document keeps (one JSON text of all its schemes). The first
/// commit holds no values for the schema's id and names: the id is the program's own, the names
/// stand for themselves.
/// </summary>
internal sealed partial class RangeSchemaStore
{
    private const string TagSchema_GlobalRangesStorageGuid = "bc20d63a-a969-4004-be16-61c1f2e2bc45";

    private const string TagSchema_GlobalRangesStorageName = "GlobalRangesStorage";

    private const string TagSchema_RangesTag = "RangesTag";
}
