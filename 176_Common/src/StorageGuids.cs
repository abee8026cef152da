/*
 * Parses two project GUID strings into shared static Guid fields when the type initializes.
 */
using System;
using DisperseElementsNew.Common;

sealed class StorageGuids
{
    public static Guid ScatterGroupStorageGuid2024 = new Guid(ProjectGuid.ScatterGroupStorageGuid_2024);
    public static Guid ScatterGroupStorageGuid = new Guid(ProjectGuid.ScatterGroupStorageGuid);
}
