/*
 * Provides helpers for section views: cloning a view into a copy with no template that reveals
 * hidden elements, and building geometry Options bound to that copy. It also posts a warning
 * through the document's failure system when stored lines are not collected in a view. Duplicating
 * a view and posting failures change the document, so callers need an open transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace TestExtractingScetchLines.Common
{
    public static class Utils
    {
        /// <summary>
        /// Returns null, with newSection also null, when duplication fails. Otherwise the geometry
        /// is read as seen in the copy, not in the original view.
        /// </summary>
        public static Options CreateOptionsForView(View sectionView, out View newSection)
        {
            newSection = CreateSameSection(sectionView);
            if (newSection == null)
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

        /// <summary>
        /// Swallows any exception and reports it as null. The template is cleared through both the
        /// property and the parameter. Hidden elements are revealed so that geometry read through
        /// this copy is not limited by the original view's hiding.
        /// </summary>
        public static View CreateSameSection(View view)
        {
            try
            {
                ElementId newViewId = view.Duplicate(ViewDuplicateOption.Duplicate);
                View newView = view?.Document?.GetElement(newViewId) as View;
                newView.ViewTemplateId = ElementId.InvalidElementId;
                newView.get_Parameter(BuiltInParameter.VIEW_TEMPLATE).Set(ElementId.InvalidElementId);

                // 숨은 요소까지 노출시켜 줌
                newView.TemporaryViewModes.RevealHiddenElements = true;
                return newView;

            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Posts a single warning for the first terrain group with lines that do not collect in the view, then
        /// stops.
        /// </summary>
        public static void CheckLineVisibility(List<List<CurveElement>> curveListByTopo, View sectionView)
        {
            // Collects the ids of elements in sectionView; a curve whose id is absent from this
            // list counts as not shown.
            List<ElementId> elementIdsInView = new FilteredElementCollector(sectionView.Document,
                    sectionView.Id).ToElementIds().ToList();

            foreach (List<CurveElement> curves in curveListByTopo)
            {
                List<ElementId> elementIds = curves
                        .Where(curve => !elementIdsInView.Contains(curve.Id)).Select(curve => curve.Id).ToList();
                if (elementIds.Any())
                {
                    FailureMessage failureMessage = new FailureMessage(
                        BuiltInFailures.EditingFailures.AllInvisibleInViewWarn);
                    // Attaches only the missing curves of this group to the warning.
                    failureMessage.SetFailingElements(elementIds);
                    sectionView.Document.PostFailure(failureMessage);
                    break;
                }
            }
        }
    }
}
