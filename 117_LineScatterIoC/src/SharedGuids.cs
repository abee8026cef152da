using System;
using Autodesk.Revit.DB;

internal static partial class SharedGuids
{
    /// <summary>
    /// Identifiers are resolved at type load, so a failure surfaces on first use of this class.
    /// </summary>
    public static Guid FirstGuid = new Guid(StringResolver.Resolve(-865792766));

    public static Guid SecondGuid = new Guid(StringResolver.Resolve(-865795972));

    private static XYZ Origin = XYZ.Zero;
}
