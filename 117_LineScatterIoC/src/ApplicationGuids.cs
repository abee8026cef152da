using System;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal static class ApplicationGuids
{
    /// <summary>
    /// Fixed application id; changing it makes Revit treat the add-in as a different application.
    /// </summary>
    public static Guid ApplicationId = new Guid("{5A7AE495-87B9-4141-9C04-9835249D09CE}");

    /// <summary>
    /// Whether the element (for a document, its project information) holds data under the
    /// application id's schema.
    /// </summary>
    public static bool IsMyHost(Autodesk.Revit.DB.Element x) => x?.IsValidObject == true && x.GetEntitySchemaGuids().Contains(ApplicationId);

    public static bool IsMyHost(Autodesk.Revit.DB.Document x) => IsMyHost(x.ProjectInformation);
}
