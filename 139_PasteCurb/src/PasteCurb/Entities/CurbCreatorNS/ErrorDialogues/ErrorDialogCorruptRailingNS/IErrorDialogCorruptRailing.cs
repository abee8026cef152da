using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PasteCurb.Entities.CurbCreatorNS.ErrorDialogues.ErrorDialogCorruptRailingNS
{
    public interface IErrorDialogCorruptRailing
    {
        void Register();

        void Show(Document doc, IList<ElementId> idsToShow);
    }
}
