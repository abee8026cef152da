/*
 * Decides whether sketch editing may start on an element. Editing may proceed when the element is
 * not an in-place void family element or has no void sketch instances. Otherwise the void sketches
 * are deleted and editing is refused for this call.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InPlaceCutManagerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class InPlaceCutManager : IInPlaceCutManager
{        
    private readonly Guid _VoidFamilyUniqueId = new Guid("be671a18-c245-4181-abfe-4c72f73bbac2");
    public bool IsEditSketchPossibleToLaunch(Element element)
    {
        if (!IsElementInPlaceVoidFamilyElement(element))
        {
            return true;
        }

        IList<ElementId> voidSketchInstancesIds = GetVoidSketchs(element);

        if (!voidSketchInstancesIds.Any())
        {
            return true;
        }

        // The deletion is a side effect of this check and happens before false is returned.
        DeleteVoidSketches(element.Document, voidSketchInstancesIds);

        return false;
    }
}
