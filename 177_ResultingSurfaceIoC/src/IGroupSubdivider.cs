using System.Collections.Generic;

using Autodesk.Revit.DB;

using ResultingSurfaceIoC.Entities.LineNS;

internal interface IGroupSubdivider
{
    /// <summary>
    /// Each inner list is one line group, both going in and coming out.
    /// </summary>
    IList<IList<IRevitLine>> SubdivideGroups(Document document, IList<IList<IRevitLine>> lineGroups, double tolerance);
}
