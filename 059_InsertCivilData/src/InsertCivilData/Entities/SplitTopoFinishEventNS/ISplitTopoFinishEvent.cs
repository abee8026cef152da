/*
 * Declares an event with an Init, raised with a list of element ids to delete and a view to set.
 */
using Autodesk.Revit.DB;
using InsertCivilData.Entities.ReturnEventNS;
using System.Collections.Generic;

namespace InsertCivilData.Entities.SplitTopoFinishEventNS
{
    internal interface ISplitTopoFinishEvent
    {
        void Init();
        void Raise(IList<ElementId> idsToDelete, View viewToSet);
    }
}
