using System;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Holds the fixed Guid for the point border family.
/// </summary>
internal sealed class ExportIdHolder
{       
    private readonly Guid _PointBorderFamilyGuid = new Guid("2c941f70-8011-4615-9a1d-8d18f34d0fc6");
}
