using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PasteCurb.Entities.SetHostFailurePreprocessorNS
{
    public interface ISetHostFailurePreprocessor
    {
        void Set(Transaction trans);

        IList<ElementId> GetFailingIds();
    }
}
