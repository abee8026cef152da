using Autodesk.Revit.DB;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The other half of SharedGuids (its callers' ReadOptions and WriteOptions): a scatter's settings
/// kept on its group or assembly, and the last settings kept on the document's project information,
/// under the scatter schema (SecondGuid), as AppIdentity keeps them.
/// </summary>
internal static partial class SharedGuids
{
    public static ArrayOptions ReadOptions(Element x) => AppIdentity.ReadOptions(x, SecondGuid);

    public static ArrayOptions ReadOptions(Document x) => AppIdentity.ReadOptions(x.ProjectInformation, SecondGuid);

    public static void WriteOptions(Element x, ArrayOptions y) => AppIdentity.WriteOptions(x, SecondGuid, y);

    public static void WriteOptions(Document x, ArrayOptions y) => AppIdentity.WriteOptions(x.ProjectInformation, SecondGuid, y);
}
