using System;

/// <summary>
/// The schema Guid is built from a resolved string when the object is created; a string that is not
/// a Guid throws there.
/// </summary>
internal sealed class ApplicationIdentity2 : IPointStore
{
    private readonly Guid _schemaGuid = new Guid(StringResolver.Lookup2(-1193609023));
}
