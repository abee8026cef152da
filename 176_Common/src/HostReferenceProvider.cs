/*
 * Gathers references for a view: Initialize prepares state for it first, then host-document and
 * link references are collected and joined into one new list, with host references first.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

internal sealed partial class HostReferenceProvider : IHostReferenceProvider
{
    private View _view;
    private Document _doc;
    private Dictionary<ElementId, Element> _elementsById;

    public IList<Reference> GetHostReferences(View view)
    {
        Initialize(view);
        IList<Reference> hostReferences = CollectHostReferences();
        IList<Reference> linkReferences = CollectLinkReferences();
        return hostReferences.Concat(linkReferences).ToList();
    }
}
