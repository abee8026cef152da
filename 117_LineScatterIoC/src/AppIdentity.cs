using Autodesk.Revit.DB;
using System;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

static partial class AppIdentity
{
    /// <summary>
    /// Fixed identifier; changing it would lose the link to data already stored under it.
    /// </summary>
    public static Guid ApplicationGuid = new Guid("c1314fbd-a40c-4fde-a6e5-f8f82c38d08d");
}
