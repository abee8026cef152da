using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.UI;
using ResultingSurfaceIoC.Entities.MultilangManagerNS;
using System.Collections.Generic;
using System.Linq;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The selection round: finding elements, highlighting them and the rectangle pick.
/// </summary>
internal interface WorkflowBase
{
    bool GetElements();
    ElementId GetElementId();
    void Initialize(UIApplication revitUI);
    void HighlightElements(IList<ElementId> lastSelectedElemIdList);
    IList<ElementId> RegisterHighlightedIdList();
}
