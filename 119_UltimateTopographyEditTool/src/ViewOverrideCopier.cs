/*
 * Copies a source element's per-view graphic overrides onto a target element. Only pairs in the
 * same document are handled. The views searched are those passing IsEligibleView and ShowsElement
 * for the source, and in each one the source's overrides are set on the target.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class ViewOverrideCopier : IElementRelation
{
    public void RelateElements(Element source, Element target)
    {
        // Element ids refer only to elements in their own document, so pairs from different
        // documents are skipped.
        if(!IsSameDocument(source, target))
            return;
        var document = source.Document;
        foreach(View view in GetViews(document, source))
        {
            var overrides = view.GetElementOverrides(source.Id);
            if(overrides != null)
                view.SetElementOverrides(target.Id, overrides);
        }
    }

    private IList<View> GetViews(Document document, Element copyTarget)
    {
        return new FilteredElementCollector(document)
            .OfClass(typeof(View))
            .Cast<View>()
            .Where(IsEligibleView)
            .Where(view => ShowsElement(view, copyTarget))
            .ToList();
    }

    private bool IsSameDocument(Element source, Element target)
    {
        return source.Document.Equals(target.Document);
    }
}
