/*
 * Selection filter that admits Revit link instances and host elements passing the shared host
 * filter. For a reference into a link, the linked element must pass the host filter or the scatter
 * group or assembly filter.
 */
using System;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using static DisperseElementsNew.Common.Data;

namespace DisperseElementsNew; // 052_WizardPickObjects holds another global LinkAwareSelectionFilter

internal sealed class LinkAwareSelectionFilter : ISelectionFilter
{
    /// <summary>
    /// Set by AllowElement when a link instance is offered and read by AllowReference, so reference
    /// checks depend on an earlier AllowElement call for the same link.
    /// </summary>
    private Document linkDocument;

    public LinkAwareSelectionFilter()
    {
    }

    public bool AllowElement(Element element)
    {
        RevitLinkInstance linkInstance = element as RevitLinkInstance;
        bool passes;
        bool isLink = linkInstance != null;
        bool allowed;
        if (isLink)
        {
            linkDocument = linkInstance.GetLinkDocument(); allowed = true;
        }
        else
        {
            passes = HostElementFilter.PassesFilter(element);
            allowed = passes;
        }
        return allowed;
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        Element linkedElement;
        // A reference with no linked element id points into the host document and is allowed
        // without checks.
        bool isHostReference = reference.LinkedElementId.Equals(ElementId.InvalidElementId);
        bool allowed;
        if (isHostReference)
        {
            allowed = true;
        }
        else
        {
            linkedElement = linkDocument?.GetElement(reference.LinkedElementId); allowed = HostElementFilter.PassesFilter(linkedElement) || ScatterGroupOrAssemblyFilter.PassesFilter(linkedElement);
        }
        return allowed;
    }
}
