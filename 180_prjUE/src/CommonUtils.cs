/*
 * Collects Revit element ids in two ways: elements of a linked document that were created in
 * phases earlier than the host's active view phase, and elements of a document that show up in a
 * 3D view. For the phase path, each ForLinkElementIdBeforeCurrentPhase overload first asks
 * LinkPhaseBeforeCurrent for the link's earlier phase ids, then keeps the class- or
 * category-filtered link elements whose CreatedPhaseId is in that list. For the visibility path,
 * each ForLinkElementIdVisible overload takes the first View3D the collector returns and keeps the
 * elements that IsElementVisibleInView finds in it, wrapping their ids in LinkElement. The Type,
 * BuiltInCategory and List<Type> overloads differ only in the filter they build.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using FenriTro.Refactoring.Links;

namespace prjUE
{
    public class CommonUtils
    {
        /// <summary>
        /// Returns an empty list when the link has no phase before the mapped current phase.
        /// Example: if the link phases have sequence numbers 1, 2 and 3 and the host's active phase
        /// maps to number 3, only link elements created in phases 1 and 2 are returned.
        /// </summary>
        public static List<ElementId> ForLinkElementIdBeforeCurrentPhase(Document doc, Document linkDoc, Dictionary<ElementId, ElementId> phaseMapping, Type typ)
        {
            List<ElementId> lstElmtIdBeforeCurPhase = new List<ElementId>();
            List<ElementId> lstPhaseIdBeforCurPhase = CommonUtils.LinkPhaseBeforeCurrent(doc, linkDoc, phaseMapping);
            if (lstPhaseIdBeforCurPhase.Any())
            {
                ElementClassFilter FilterClass = new ElementClassFilter(typ);
                FilteredElementCollector collector = new FilteredElementCollector(linkDoc);
                collector.WherePasses(FilterClass);
                ICollection<Element> collectelements = collector.ToElements();
                if (collectelements != null && collectelements.Any())
                {
                    // Contains is a linear search of the phase list, so the cost grows with
                    // elements times earlier phases.
                    lstElmtIdBeforeCurPhase = collectelements.Where(t => lstPhaseIdBeforCurPhase.Contains(t.CreatedPhaseId)).Select(f => f.Id).ToList();
                }
            }
            return lstElmtIdBeforeCurPhase;
        }

        /// <summary>
        /// Same as the Type overload, but it matches by built-in category rather than by element
        /// class.
        /// </summary>
        public static List<ElementId> ForLinkElementIdBeforeCurrentPhase(Document doc, Document linkDoc, Dictionary<ElementId, ElementId> phaseMapping, BuiltInCategory category)
        {
            List<ElementId> lstElmtIdBeforeCurPhase = new List<ElementId>();
            List<ElementId> lstPhaseIdBeforCurPhase = CommonUtils.LinkPhaseBeforeCurrent(doc, linkDoc, phaseMapping);
            if (lstPhaseIdBeforCurPhase.Any())
            {
                ElementCategoryFilter FilterCategory = new ElementCategoryFilter(category);
                FilteredElementCollector collector = new FilteredElementCollector(linkDoc);
                collector.WherePasses(FilterCategory);
                ICollection<Element> collectelements = collector.ToElements();
                if (collectelements != null && collectelements.Any())
                {
                    lstElmtIdBeforeCurPhase = collectelements.Where(t => lstPhaseIdBeforCurPhase.Contains(t.CreatedPhaseId)).Select(f => f.Id).ToList();
                }
            }
            return lstElmtIdBeforeCurPhase;
        }

        /// <summary>
        /// Results from each type are appended without removing duplicates, so an id matched by two
        /// entries of lstTyp appears twice.
        /// </summary>
        public static List<ElementId> ForLinkElementIdBeforeCurrentPhase(Document doc, Document linkDoc, Dictionary<ElementId, ElementId> phaseMapping, List<Type> lstTyp)
        {
            List<ElementId> lstElmtIdBeforeCurPhase = new List<ElementId>();
            List<ElementId> lstPhaseIdBeforCurPhase = CommonUtils.LinkPhaseBeforeCurrent(doc, linkDoc, phaseMapping);
            if (lstPhaseIdBeforCurPhase.Any())
            {
                foreach (Type typ in lstTyp)
                {
                    ElementClassFilter FilterClass = new ElementClassFilter(typ);
                    FilteredElementCollector collector = new FilteredElementCollector(linkDoc);
                    collector.WherePasses(FilterClass);
                    ICollection<Element> collectelements = collector.ToElements();
                    if (collectelements != null && collectelements.Any())
                    {
                        lstElmtIdBeforeCurPhase.AddRange(collectelements.Where(t => lstPhaseIdBeforCurPhase.Contains(t.CreatedPhaseId)).Select(f => f.Id).ToList());
                    }
                }
            }
            return lstElmtIdBeforeCurPhase;
        }

        /// <summary>
        /// Maps the host active view's phase into the link and returns the link phases with a lower
        /// sequence number. The result is empty if the host phase has no key in phaseMapping or if
        /// the mapped phase is the first in sequence. phaseMapping keys are host phase ids and
        /// values are link phase ids. This assumes doc.ActiveView exists and has a phase parameter.
        /// </summary>
        private static List<ElementId> LinkPhaseBeforeCurrent(Document doc, Document linkDoc, Dictionary<ElementId, ElementId> phaseMapping)
        {
            List<ElementId> lstPhasesIdBeforCurPhaseLink = new List<ElementId>();
            // get current phase
            ElementId idPhase = doc.ActiveView.get_Parameter(BuiltInParameter.VIEW_PHASE).AsElementId();

            ElementId idPhaseLink = ElementId.InvalidElementId;
            // On a miss, TryGetValue sets the out value to null, so it is reset to
            // InvalidElementId to keep the check below meaningful.
            if (!phaseMapping.TryGetValue(idPhase, out idPhaseLink))
                idPhaseLink = ElementId.InvalidElementId;
            // get order of curren phase
            if (idPhaseLink != ElementId.InvalidElementId)
            {
                // The cast assumes the mapped id refers to a Phase in the link document.
                Phase curPhase = (Phase)linkDoc.GetElement(idPhaseLink);
                int orderPhase = curPhase.get_Parameter(BuiltInParameter.PHASE_SEQUENCE_NUMBER).AsInteger();

                // get phase created link before current phase
                if (orderPhase > 1)
                {
                    // This branch is reached only when orderPhase is above 1, because a phase with
                    // sequence number 1 has nothing before it.
                    PhaseArray listPhase = linkDoc.Phases;
                    // The filter compares sequence numbers, not positions in the array. For
                    // example, orderPhase 3 keeps the phases numbered 1 and 2.
                    IEnumerable<ElementId> listIdPhase = listPhase.Cast<Phase>().Where(x => x.get_Parameter(BuiltInParameter.PHASE_SEQUENCE_NUMBER).AsInteger() < orderPhase).Select(x => x.Id);
                    if (listIdPhase.Any()) lstPhasesIdBeforCurPhaseLink.AddRange(listIdPhase);
                }
            }
            return lstPhasesIdBeforCurPhaseLink;
        }

        /// <summary>
        /// Works in a single document. It walks doc.Phases in array order and collects ids until it
        /// reaches the active view's phase, so it depends on that order being the phase sequence.
        /// For example, with phases A, B and C and C active, it returns A and B. If the active
        /// phase is not in the array, every phase is returned.
        /// </summary>
        public static List<ElementId> listOfPhasesIdBeforeCurrentPhase(Document doc)
        {
            PhaseArray phases = doc.Phases;
            ElementId currentPhase = doc.ActiveView.get_Parameter(BuiltInParameter.VIEW_PHASE).AsElementId();

            List<ElementId> previousPhases = new List<ElementId>();
            foreach (Phase phase in phases)
            {
                if (phase.Id == currentPhase)
                {
                    break;
                }
                previousPhases.Add(phase.Id);
            }

            return previousPhases;
        }

        /// <summary>
        /// Treats an element as visible when a collector scoped to the view, limited to non-type
        /// elements of el's category, finds an element whose ID_PARAM equals el.Id. The search runs
        /// in el's own document, and el must have a category.
        /// </summary>
        public static bool IsElementVisibleInView(View View, Element el)
        {
            Document doc = el.Document;
            ElementId idElement = el.Id;
            FilterRule FilterRule = ParameterFilterRuleFactory.CreateEqualsRule(new ElementId(BuiltInParameter.ID_PARAM), idElement);
            ElementParameterFilter RuleFilter = new ElementParameterFilter(FilterRule);
            Category Category = el.Category;
            ElementCategoryFilter CategoryFilter = new ElementCategoryFilter(Category.Id);
            var coll = new FilteredElementCollector(doc, View.Id).WhereElementIsNotElementType().WherePasses(CategoryFilter).WherePasses(RuleFilter);
            return coll.Any();
        }

        /// <summary>
        /// Returns an empty list when the document has no View3D. Each candidate element runs its
        /// own view-scoped collector through IsElementVisibleInView, so the cost grows with the
        /// number of elements. Only ElementId is set on each LinkElement.
        /// </summary>
        public static List<LinkElement> ForLinkElementIdVisible(Document doc, Type typ)
        {
            List<LinkElement> lstElmtIdBeforeCurPhase = new List<LinkElement>();
            ElementClassFilter FilterClass = new ElementClassFilter(typ);
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.WherePasses(FilterClass);
            ICollection<Element> collectelements = collector.ToElements();
            View3D View3D = new FilteredElementCollector(doc).OfClass(typeof(View3D)).Cast<View3D>().FirstOrDefault();
            if (View3D != null)
            {
                if (collectelements != null && collectelements.Count > 0)
                {
                    lstElmtIdBeforeCurPhase = collectelements.Where(t => CommonUtils.IsElementVisibleInView(View3D, t)).Select(t => new LinkElement() { ElementId = t.Id }).ToList();
                }
            }
            return lstElmtIdBeforeCurPhase;
        }

        /// <summary>
        /// Same as the Type overload, but it filters by built-in category.
        /// </summary>
        public static List<LinkElement> ForLinkElementIdVisible(Document doc, BuiltInCategory category)
        {
            List<LinkElement> lstElmtIdBeforeCurPhase = new List<LinkElement>();
            ElementCategoryFilter FilterCategory = new ElementCategoryFilter(category);
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.WherePasses(FilterCategory);
            ICollection<Element> collectelements = collector.ToElements();
            View3D View3D = new FilteredElementCollector(doc).OfClass(typeof(View3D)).Cast<View3D>().FirstOrDefault();
            if (View3D != null)
            {
                if (collectelements != null && collectelements.Count > 0)
                {
                    lstElmtIdBeforeCurPhase = collectelements.Where(t => CommonUtils.IsElementVisibleInView(View3D, t)).Select(t => new LinkElement() { ElementId = t.Id }).ToList();
                }
            }
            return lstElmtIdBeforeCurPhase;
        }

        /// <summary>
        /// Handles each type separately and appends its visible elements. The View3D lookup is
        /// repeated for every type, and an element matched by two types is added twice.
        /// </summary>
        public static List<LinkElement> ForLinkElementIdVisible(Document doc, List<Type> lstTyp)
        {
            List<LinkElement> lstElmtIdBeforeCurPhase = new List<LinkElement>();
            foreach (Type typ in lstTyp)
            {
                ElementClassFilter FilterClass = new ElementClassFilter(typ);
                FilteredElementCollector collector = new FilteredElementCollector(doc);
                collector.WherePasses(FilterClass);
                ICollection<Element> collectelements = collector.ToElements();
                View3D View3D = new FilteredElementCollector(doc).OfClass(typeof(View3D)).Cast<View3D>().FirstOrDefault();
                List<LinkElement> lstTemp = new List<LinkElement>();
                if (View3D != null)
                {
                    if (collectelements != null && collectelements.Count > 0)
                    {
                        lstTemp = collectelements.Where(t => CommonUtils.IsElementVisibleInView(View3D, t)).Select(t => new LinkElement() { ElementId = t.Id }).ToList();
                        if (lstTemp != null && lstTemp.Count > 0) lstElmtIdBeforeCurPhase.AddRange(lstTemp);
                    }
                }
            }
            return lstElmtIdBeforeCurPhase;
        }
    }
}
