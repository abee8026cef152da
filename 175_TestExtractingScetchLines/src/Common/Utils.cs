/*
 * Helpers for reading section geometry. One duplicates a section into a view with no template that
 * reveals hidden elements, and builds geometry Options bound to that copy. Another posts a Revit
 * warning when generated curve elements are not visible in a view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace TestExtractingScetchLines.Common
{
    public static class Utils
    {
        /// <summary>
        /// Returns null and sets newSection to null when duplication fails, so callers must check
        /// the result.
        /// </summary>
        public static Options CreateOptionsForView(View sectionView, out View newSection)
        {
            newSection = CreateSameSection(sectionView);
            if (newSection == null)
            {
                return null;
            }

            var opt = new Options()
            {
                ComputeReferences = false,
                IncludeNonVisibleObjects = false,
                View = newSection
            };
            return opt;
        }

        public static View CreateSameSection(View view)
        {
            // Duplicating and editing the view change the document, so this needs an open
            // transaction. Any exception turns into a null result.
            try
            {
                // Создаем копию секции
                var duplicatedId = view.Duplicate(ViewDuplicateOption.Duplicate);
                View sectionViewOriginal = view.Document.GetElement(duplicatedId) as View;

                // Убираем шаблон вида
                sectionViewOriginal.ViewTemplateId = ElementId.InvalidElementId;

                // The template is cleared through both the property and the VIEW_TEMPLATE
                // parameter.
                sectionViewOriginal.get_Parameter(BuiltInParameter.VIEW_TEMPLATE).Set(ElementId.InvalidElementId);

                // Изменяем режим отображения
                sectionViewOriginal.TemporaryViewModes.RevealHiddenElements = true;

                return sectionViewOriginal;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static void CheckLineVisibility(List<List<CurveElement>> curveListByTopo, View sectionView)
        {
            var doc = sectionView.Document;

            // A collector scoped to the view id returns only the elements visible in that view.
            var visibleElementIds = new FilteredElementCollector(doc, sectionView.Id).ToElementIds().ToList();
            foreach (var elements in curveListByTopo)
            {
                // Elements that are no longer valid are ignored. Each id is searched linearly in
                // the visible list.
                var elementIds = elements.Where(s => s.IsValidObject && !visibleElementIds.Any(x => x.Equals(s.Id))).Select(s => s.Id).ToList();
                if (elementIds.Any())
                {
                    var failMessage = new FailureMessage(BuiltInFailures.EditingFailures.AllInvisibleInViewWarn);
                    failMessage.SetFailingElements(elementIds);
                    doc.PostFailure(failMessage);
                    // Only one warning is posted, for the first group that has hidden lines. Later
                    // groups are not checked.
                    return;
                }
            }
        }

    }
}
