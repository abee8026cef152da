using System.Collections.Generic;
using Autodesk.Revit.DB;
using PasteCurb.Common.DTOClasses;

namespace PasteCurb.Entities.SelectionManagerNS
{
    public interface ISelectionManager
    {
        bool IsAnyHighlighted { get; }

        HighlightedSet GetHighlightedSet(Document doc, Reference reference);

        void WholeEdgeSelection(Document doc, Reference reference);

        void PartEdgeSelection(Document doc, Reference firstReference, Reference secondReference);

        void LoopSelection(Document doc, Reference reference);

        void ReHighlightAll();

        IList<CurbCurve> GetCurbCurves();

        void Reset();
    }
}
