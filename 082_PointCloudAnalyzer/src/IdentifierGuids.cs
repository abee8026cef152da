using System;

namespace PointCloudAnalyzer; // the point cloud tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The fixed ids of the tool's updaters and of its storage schema.
/// </summary>
internal static class IdentifierGuids
{
    public static readonly Guid PointCloudPanelGuid = new Guid("5b0d6a3e-2c1f-4a8e-9d47-8f3c21a6e9b1");

    public static readonly Guid PointCloudUpdaterGuid = new Guid("c7e24f90-6b3d-4e15-a2c8-0d9f5e7b3a42");

    public static readonly Guid ProcessHandlerGuid = new Guid("1f8a6d2c-94e7-4b30-8c5a-e6d13b7f0c95");

    public static readonly Guid RefreshHandlerGuid = new Guid("a93c5e17-0d28-4f6b-b4e1-72c8f05d9a36");
}
