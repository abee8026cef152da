/*
 * Declares one call that returns references to elements of the listed categories in the view with
 * the given id.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PlantingAreaSchedule.Entities.FindMyHostDefinerNS.VisibilityDefinerNS
{
    public interface IVisibilityDefiner
    {
        IList<Reference> GetVisibleReferences(Document doc, ElementId viewId, IList<BuiltInCategory> categories);
    }
}
