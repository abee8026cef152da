using System;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// The schema Guid is built from a resolved string when the object is created; a string that is not
/// a Guid throws there.
/// </summary>
internal sealed class ApplicationIdentity2 : IPointStore
{
    private readonly Guid _schemaGuid = new Guid(StringResolver.Lookup2(-1193609023));
}
