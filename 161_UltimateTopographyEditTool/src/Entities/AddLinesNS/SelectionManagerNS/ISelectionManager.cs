/*
 * Declares the highlight and prehighlight state for line selection. References or
 * IHighlightElement objects can be read back, and a list of references is applied under a
 * HighlightAction. The next prehighlight set is processed for a reference in a UIDocument, and
 * separate resets clear highlighted and prehighlighted elements.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.SelectionManagerNS
{
    internal interface ISelectionManager
    {
        IList<Reference> GetHighlighted();
        IList<IHighlightElement> GetHighlightedElements();
        void ProcessHighlightingReferences(IList<Reference> references, HighlightAction highlightAction);
        void ProcessPrehighlightNextSet(UIDocument uiDocument, Reference reference);
        void UncheckPreviousSet();
        bool CheckCurrent(Reference reference);
        void Init();
        void ResetHighlightedElements();
        IList<Reference> GetFinListOfReferences(Reference reference);
        void ResetPrehighlightingElements();
        bool IsPrehighlightedSomething();
        IList<IHighlightElement> GetPrehighlightedElements();
    }
}
