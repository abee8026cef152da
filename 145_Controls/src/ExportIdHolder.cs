using System;

/// <summary>
/// Holds the fixed Guid for the point border family.
/// </summary>
internal sealed class ExportIdHolder
{       
    private readonly Guid _PointBorderFamilyGuid = new Guid("2c941f70-8011-4615-9a1d-8d18f34d0fc6");
}
