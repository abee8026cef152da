using System.Collections.Generic;

using Autodesk.Revit.DB;

using ResultingSurfaceIoC.Entities.LineNS;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface IGroupSubdivider
{
    /// <summary>
    /// Each inner list is one line group, both going in and coming out.
    /// </summary>
    IList<IList<IRevitLine>> SubdivideGroups(Document document, IList<IList<IRevitLine>> lineGroups, double tolerance);
}
