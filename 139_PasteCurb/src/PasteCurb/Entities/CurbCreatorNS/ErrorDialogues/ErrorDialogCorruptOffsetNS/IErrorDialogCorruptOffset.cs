using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PasteCurb.Entities.CurbCreatorNS.ErrorDialogues.ErrorDialogCorruptOffsetNS
{
    public interface IErrorDialogCorruptOffset
    {
        void Register();

        void Show(Document doc, IList<ElementId> idsToShow);
    }
}
