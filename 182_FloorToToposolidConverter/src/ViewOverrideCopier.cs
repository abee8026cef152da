/*
 * Copies per-view graphic overrides from one element to another within the same document. Each
 * plan view where the old element is not hidden is visited, and any override found there is
 * applied to the new element in that view; elements from different documents are left unchanged.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class ViewOverrideCopier : IOverrideCopier
{
    public void CopyViewOverrides(Element oldElement, Element newElement)
    {
        if(!IsBelongProject(oldElement, newElement))
        {
            return;
        }

        var document = oldElement.Document;
        foreach (var view in GetVisiblePlanView(document, oldElement))
        {
            var graphicSettings = view.GetElementOverrides(oldElement.Id);
            // Views where the lookup yields null are skipped, leaving the new element's settings
            // in that view untouched.
            if (graphicSettings is not null)
            {
                view.SetElementOverrides(newElement.Id, graphicSettings);
            }
        }
    }

    private IList<View> GetVisiblePlanView(Document document, Element element)
    {
        // Collects every View and keeps only plan views, then drops those hiding the old element;
        // 3D views, sections and elevations are never touched.
        return new FilteredElementCollector(document).OfClass(typeof(View)).Cast<View>()
            .Where(t => t is ViewPlan)
            .Where(t => !element.IsHidden(t))
            .ToList();
    }

    private bool IsBelongProject(Element oldElement, Element newElement)
    {
        return oldElement.Document.Equals(newElement.Document);
    }
}
