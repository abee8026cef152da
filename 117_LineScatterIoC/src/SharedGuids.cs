using System;
using Autodesk.Revit.DB;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal static partial class SharedGuids
{
    /// <summary>
    /// Identifiers are resolved at type load, so a failure surfaces on first use of this class.
    /// </summary>
    public static Guid FirstGuid = new Guid(StringResolver.Resolve(-865792766));

    public static Guid SecondGuid = new Guid(StringResolver.Resolve(-865795972));

    private static XYZ Origin = XYZ.Zero;
}
