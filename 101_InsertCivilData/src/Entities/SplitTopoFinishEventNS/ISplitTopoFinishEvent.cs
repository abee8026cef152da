/*
 * Contract with Init and a Raise method that takes element ids to delete and a Revit View to set.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace InsertCivilData.Entities.SplitTopoFinishEventNS
{
    using System.Collections.Generic;
    using Autodesk.Revit.DB;

    internal interface ISplitTopoFinishEvent
    {
        void Init();
        void Raise(IList<ElementId> idsToDelete, View viewToSet);
    }

}
