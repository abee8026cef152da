using System;
using DisperseElementsNew.Common;

/// <summary>
/// Ids of the two storage schemas for saved scatter groups, one of them the 2024 variant.
/// </summary>
internal sealed class StorageGuids
{
    public static Guid scatterGroupGuid2024 = new Guid(ProjectGuid.ScatterGroupStorageGuid_2024);
    public static Guid scatterGroupGuid = new Guid(ProjectGuid.ScatterGroupStorageGuid);
}
