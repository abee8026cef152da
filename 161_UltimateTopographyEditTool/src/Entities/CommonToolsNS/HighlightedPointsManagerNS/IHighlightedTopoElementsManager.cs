/*
 * Manages IHighlightElement items for a Document supplied through Init. The processing calls take
 * either IHighlightElement lists or Revit References, each with a HighlightAction. The getters
 * return the highlighted elements, their ITopoPoints and a count of selected topo elements.
 * SetHighlightedTopoElements takes a list of elements, and SetElevationToWindow takes no
 * arguments.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS
{
    internal interface IHighlightedTopoElementsManager
    {
        void ProcessHighlightedElements ( IList<IHighlightElement> highlightingElements , HighlightAction highlightAction );
        void ProcessReferences ( IList<Reference> references, HighlightAction highlightAction );
        int GetNumberOfSelectedTopoElements ();
        void Init ( Document doc);
        void SetElevationToWindow ();
        IList<ITopoPoint> GetHighlightedPoints ();
        IList<IHighlightElement> GetHighlightedElements ();
        void SetHighlightedTopoElements ( IList<IHighlightElement> highlightedElements );
    }
}
