using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PasteCurb.Entities.Dependency
{
    /// <summary>
    /// A failure message of the tool: its definition is registered at start, and it is posted in a transaction.
    /// </summary>
    public interface IRevitWarningMessage
    {
        void Initialise();

        void Post(Document doc, IList<ElementId> idsToHighlight);
    }
}
