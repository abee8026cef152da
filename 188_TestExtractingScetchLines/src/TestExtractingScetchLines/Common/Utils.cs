/*
 * Helpers for reading geometry as a section view shows it and for checking whether curve elements
 * are visible in a view. CreateOptionsForView duplicates the section into a new view with no
 * template and with hidden elements revealed, then returns geometry Options bound to that copy.
 * The copy is handed back through the out parameter so the caller can use it and dispose of it.
 * CheckLineVisibility posts a warning when curves are missing from a view.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TestExtractingScetchLines.Common
{
    public static class Utils
    {
        public static Options CreateOptionsForView(View sectionView, out View newSection)
        {
            newSection = CreateSameSection(sectionView);
            // If duplication fails, both the returned Options and newSection are null.
            if (null == newSection)
            {
                return null;
            }
            return new Options
            {
                ComputeReferences = false,
                IncludeNonVisibleObjects = false,
                View = newSection
            };
        }

        public static View CreateSameSection(View view)
        {
            try
            {
                // Duplicating adds an element to the document, so it needs an open transaction;
                // any exception, including one thrown for that reason, is swallowed and null is
                // returned.
                ElementId elementId = view.Duplicate(ViewDuplicateOption.Duplicate);
                View newView = view.Document.GetElement(elementId) as View;
                // The template is cleared through both the property and the parameter; revealing
                // hidden elements then keeps objects hidden in the original from dropping out of
                // the geometry.
                newView.ViewTemplateId = ElementId.InvalidElementId;
                newView.get_Parameter(BuiltInParameter.VIEW_TEMPLATE).Set(ElementId.InvalidElementId);
                newView.TemporaryViewModes.RevealHiddenElements = true;
                return newView;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static void CheckLineVisibility(List<List<CurveElement>> curveListByTopo,View sectionView)
        {
            
            var doc = sectionView.Document;
            // Collects the ids of every element visible in the view once, before checking any
            // curves.
            var svIds = new FilteredElementCollector(doc, sectionView.Id)
                .ToElementIds().ToList();
            foreach (var curveList in curveListByTopo)
            {
                var invisibleIds = curveList.Where(c => !svIds.Contains(c.Id)).Select(c=>c.Id).ToList();
                if(invisibleIds.Count > 0)
                {
                    var fail = new FailureMessage(BuiltInFailures.EditingFailures.AllInvisibleInViewWarn);
                    fail.SetFailingElements(invisibleIds);
                    doc.PostFailure(fail);
                    // Stops after the first group that has hidden curves, so at most one warning
                    // is posted per call. For groups [A,B] and [C] with B and C hidden, the
                    // warning lists only B.
                    return;
                }
            }
        }
    }
}
