using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PasteCurb.Entities.CurbCreatorNS.ErrorDialogues.ErrorDialogCorruptOpeningNS
{
    public interface IErrorDialogCorruptOpening
    {
        void Register();

        void Show(Document doc, IList<ElementId> idsToShow);
    }
}
