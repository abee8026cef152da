using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualBasic;
using ArrangeFunctionAfter24;


public class clPhases
{
    public clPhases()
    {
    }

    // ----- PHASE FUNCTIONS -----

    /// <summary>
    /// Returns all topography ids that the phase filter of the current view does not show
    /// </summary>
    /// <param name="doc"></param>
    /// <returns></returns>
    public static List<ElementId> GetAllTopographyHideIdInPhases(Document doc)
    {
        List<PhaseFilter> phv = null;
        string phaseName = null;
        ElementId phaseId = null;
        List<ElementId> phaseFilteredElementIds = new List<ElementId>();
        phaseId = doc.ActiveView.get_Parameter(BuiltInParameter.VIEW_PHASE).AsElementId();
        phv = new FilteredElementCollector(doc).OfClass(typeof(PhaseFilter)).Cast<PhaseFilter>().ToList();
        phaseName = doc.ActiveView.get_Parameter(BuiltInParameter.VIEW_PHASE).AsValueString();
        // The phase filter assigned to the active view is found by the id stored in the view.
        phv = phv.Where(t => t.Id == doc.ActiveView.get_Parameter(BuiltInParameter.VIEW_PHASE_FILTER).AsElementId()).ToList();
        // With no phase filter found, nothing is reported, not even elements from future phases.
        if ((phv.Count == 0))
        {
            return phaseFilteredElementIds;
        }
        PhaseFilter phaseFilter = phv.First();
        ElementClassFilter familyFilter = new ElementClassFilter(typeof(TopographySurface));
        FilteredElementCollector a = new FilteredElementCollector(doc);
        a.WherePasses(familyFilter);
        ICollection<Element> col = a.ToElements();
        // VersionNumber is parsed as an integer; a value that is not all digits makes Convert
        // throw.
        if (Convert.ToInt32(doc.Application.VersionNumber) >= 2024)
        {
            var toposolidFilter = After24.GetToposolidFilter();
            var toposolids = new FilteredElementCollector(doc).WherePasses(toposolidFilter).ToList();
            // Union drops elements already present from the first collector, so an element matched
            // by both is counted once.
            col = col.Union(toposolids).ToList();
        }
        PhaseStatusPresentation viewWithNewPhase = phaseFilter.GetPhaseStatusPresentation(ElementOnPhaseStatus.New);
        PhaseStatusPresentation viewWithExistingPhase = phaseFilter.GetPhaseStatusPresentation(ElementOnPhaseStatus.Existing);
        PhaseStatusPresentation viewWithTemporaryPhase = phaseFilter.GetPhaseStatusPresentation(ElementOnPhaseStatus.Temporary);
        PhaseStatusPresentation viewWithDemolishedPhase = phaseFilter.GetPhaseStatusPresentation(ElementOnPhaseStatus.Demolished);
        // Phase order is taken from the project phase list: elements created in a phase after the
        // view phase, or demolished in a phase before it, are always collected.
        var phasesBefore = listOfPhasesIdBeforeCurrentPhase(doc);
        var old = col.Where(element => (element.CreatedPhaseId != Autodesk.Revit.DB.ElementId.InvalidElementId & element.CreatedPhaseId != phaseId & !phasesBefore.Contains(element.CreatedPhaseId)) | phasesBefore.Contains(element.DemolishedPhaseId)).ToList().Select(element => element.Id).Cast<ElementId>().ToList();
        if (old.Count > 0) { phaseFilteredElementIds.AddRange(old); }
        // Each status is tested on its own, so an element can appear more than once in the result
        // when rules overlap; the caller receives duplicates as they are.
        if (viewWithTemporaryPhase == Autodesk.Revit.DB.PhaseStatusPresentation.DontShow)
        {
            // Temporary means created and demolished in the view phase itself.
            var oldTemporary = col.Where(element => element.CreatedPhaseId == phaseId & element.DemolishedPhaseId == phaseId).ToList().Select(element => element.Id).Cast<ElementId>().ToList();
            phaseFilteredElementIds.AddRange(oldTemporary);
        }
        if (viewWithNewPhase == Autodesk.Revit.DB.PhaseStatusPresentation.DontShow)
        {
            // New means created in the view phase and not demolished in it.
            var oldNew = col.Where(element => element.CreatedPhaseId == phaseId & element.DemolishedPhaseId != phaseId).ToList().Select(element => element.Id).Cast<ElementId>().ToList();
            phaseFilteredElementIds.AddRange(oldNew);
        }
        if (viewWithExistingPhase == Autodesk.Revit.DB.PhaseStatusPresentation.DontShow)
        {
            // Existing means created earlier and either never demolished or demolished after the
            // view phase.
            var oldExisting = col.Where(element => phasesBefore.Contains(element.CreatedPhaseId) & element.DemolishedPhaseId != phaseId & !phasesBefore.Contains(element.DemolishedPhaseId)).ToList().Select(element => element.Id).Cast<ElementId>().ToList();
            phaseFilteredElementIds.AddRange(oldExisting);
        }
        if (viewWithDemolishedPhase == Autodesk.Revit.DB.PhaseStatusPresentation.DontShow)
        {
            // Demolished means created earlier and demolished in the view phase.
            var oldDemolished = col.Where(element => element.DemolishedPhaseId == phaseId & phasesBefore.Contains(element.CreatedPhaseId)).ToList().Select(element => element.Id).Cast<ElementId>().ToList();
            phaseFilteredElementIds.AddRange(oldDemolished);
        }
        return phaseFilteredElementIds;
    }

    /// <summary>
    /// Uses ICollection<ElementId> to hide corresponding elements in the current phase, Returns all topography ids hidden in the current phase
    /// </summary>
    /// <param name="doc"></param>
    /// <param name="selectedIds"></param>
    /// <returns></returns>
    public static List<ElementId> HideToposurfacesByPhase(Document doc, ICollection<ElementId> selectedIds)
    {
        List<ElementId> phaseIds = new List<ElementId>();
        List<Element> toposolids = null;
        ElementFilter solidFilter;
        List<Element> tp = new List<Element>();
        if(Convert.ToInt32(doc.Application.VersionNumber) >= 2024)
        {
            solidFilter = After24.GetToposolidFilter();
            toposolids = new FilteredElementCollector(doc)
            .WherePasses(solidFilter)
            .ToList();
        }

        
       
        // Topography surfaces are always collected; toposolids are added only when the version
        // check above ran.
        tp = new FilteredElementCollector(doc).OfClass(typeof(TopographySurface)).ToList();
        if (toposolids != null){ 
            tp.AddRange(toposolids); 
        }
        foreach (Element aT in tp) {
            // Elements already hidden in the active view are skipped, so the returned list holds
            // only ids this call newly hid.
            if (aT.IsHidden(doc.ActiveView) == false & selectedIds.Contains(aT.Id)) {
                phaseIds.Add(aT.Id); }
        }
        // HideElements is only called with a non-empty list.
        if (!((phaseIds.Count == 0))) {
            // Hiding changes the model, so this call needs an open transaction on the document.
            doc.ActiveView.HideElements(phaseIds);
            // Regenerate brings the view up to date before the caller reads visibility again.
            doc.Regenerate();
        }
        return phaseIds;
    }
    /// <summary>
    /// Uses ICollection<ElementId> to hide corresponding elements in the current phase, Returns all topography ids hidden in the current PHASE
    /// </summary>
    /// <param name="doc"></param>
    /// <returns></returns>
    public static List<ElementId> TopographyIdBeforeCurrentPhase(Document doc)
    {
        List<ElementId> filteredTopographyIds = new List<ElementId>();
        ElementClassFilter topographyFilter = null;
        ICollection<Element> collector = null;
        // The list holds only phases ordered before the view phase, not the view phase itself.
        var idsPhases = listOfPhasesIdBeforeCurrentPhase(doc);
        
        // collector is always null at this point, so this block always runs.
        if (Information.IsNothing(collector))
        {
            topographyFilter = new ElementClassFilter(typeof(TopographySurface));
            FilteredElementCollector a = new FilteredElementCollector(doc);
            a.WherePasses(topographyFilter);
            collector = a.ToElements();
        }
        if (!Information.IsNothing(collector) && collector.Count > 0)
        {
            // Keeps elements created in an earlier phase and either never demolished or demolished
            // in the view phase or later. Example: phases A, B, C with view on C; created in A and
            // demolished in C passes, demolished in B does not.
            filteredTopographyIds = collector.Where(t => idsPhases.Contains(t.CreatedPhaseId) & (t.DemolishedPhaseId == ElementId.InvalidElementId | ( (idsPhases.Contains(t.DemolishedPhaseId)) == false))).Select(t => t.Id).ToList(); 
        }

        return filteredTopographyIds;
    }

    /// <summary>
    /// Uses ICollection<ElementId> to hide corresponding elements in the current phase, Returns all hidden element ids by its Type as paramater in the current PHASE
    /// </summary>
    /// <param name="doc"></param>
    /// <param name="typ"></param>
    /// <returns></returns>
    public static List<ElementId> ElementIdBeforeCurrentPhase(Document doc, Type typ)
    {
        List<ElementId> filteredElementIds = new List<ElementId>();
        ElementClassFilter topographyFilter = null;
        ICollection<Element> collector = null;
        var idsPhases = listOfPhasesIdBeforeCurrentPhase(doc);
       
        if (Information.IsNothing(collector))
        {
            topographyFilter = new ElementClassFilter(typ);
            FilteredElementCollector a = new FilteredElementCollector(doc);
            a.WherePasses(topographyFilter);
            collector = a.ToElements();
        }
        if (!Information.IsNothing(collector) && collector.Count > 0)
        {
            // Same rule as for topography, applied to every element of the given class.
            filteredElementIds = collector.Where(t => idsPhases.Contains(t.CreatedPhaseId) & (t.DemolishedPhaseId == ElementId.InvalidElementId | ((idsPhases.Contains(t.DemolishedPhaseId)) == false))).Select(t => t.Id).ToList();
        }

        return filteredElementIds;
    }

    /// <summary>
    /// Uses ICollection<ElementId> to hide corresponding elements in the current phase, Returns all hidden element ids by its BuiltInCategory as paramater in the current PHASE
    /// </summary>
    /// <param name="doc"></param>
    /// <param name="category"></param>
    /// <returns></returns>
    public static List<ElementId> ElementIdBeforeCurrentPhase(Document doc, BuiltInCategory category)
    {
        List<ElementId> filteredElementIds = new List<ElementId>();
        ElementCategoryFilter categoryFilter = null;
        ICollection<Element> collector = null;
        var idsPhases = listOfPhasesIdBeforeCurrentPhase(doc);
        
        if (Information.IsNothing(collector))
        {
            categoryFilter = new ElementCategoryFilter(category);
            FilteredElementCollector a = new FilteredElementCollector(doc);
            a.WherePasses(categoryFilter);
            collector = a.ToElements();
        }
        if (!Information.IsNothing(collector) && collector.Count > 0)
        {
            // Same rule, applied to every element in the category, including element types that
            // carry phase values.
            filteredElementIds = collector.Where(t => idsPhases.Contains(t.CreatedPhaseId) & (t.DemolishedPhaseId == ElementId.InvalidElementId | ( (idsPhases.Contains(t.DemolishedPhaseId)) == false))).Select(t => t.Id).ToList();
        }
           
        
        return filteredElementIds;
    }

    /// <summary>
    /// Uses ICollection<ElementId> to hide corresponding elements in the current phase, Returns all hidden elements ids by its list of types as paramater in the current PHASE
    /// </summary>
    /// <param name="doc"></param>
    /// <param name="lstTyp"></param>
    /// <returns></returns>
    public static List<ElementId> ElementIdBeforeCurrentPhase(Document doc, List<Type> lstTyp)
    {
        var idsPhases = listOfPhasesIdBeforeCurrentPhase(doc);
        var elementIds = new List<ElementId>();
        // Each type is collected separately; an element matching several types is added once per
        // type.
        foreach (var typ in lstTyp)
        {
            ElementClassFilter topographyFilter = null;
            ICollection<Element> collector = null;
            List<ElementId> filteredElementIds = null;
            if (Information.IsNothing(collector))
            {
                topographyFilter = new ElementClassFilter(typ);
                FilteredElementCollector a = new FilteredElementCollector(doc);
                a.WherePasses(topographyFilter);
                collector = a.ToElements();
            }
            if (!Information.IsNothing(collector) && collector.Count > 0)
            {
                // The comparisons with true are redundant; the rule is the same as in the other
                // overloads.
                filteredElementIds = collector.Where(t => idsPhases.Contains(t.CreatedPhaseId) == true & (t.DemolishedPhaseId == ElementId.InvalidElementId == true | ((idsPhases.Contains(t.DemolishedPhaseId)) == false))).Select(t => t.Id).ToList(); 
                if (!(Information.IsNothing(filteredElementIds)) && filteredElementIds.Count > 0)
                {
                    elementIds.AddRange(filteredElementIds);
                }
            }
        }
        return elementIds;
    }

    /// <summary>
    /// Gets the current activ phase and returns all phases before the activ phase
    /// </summary>
    /// <param name="doc"></param>
    /// <returns></returns>
    public static List<ElementId> listOfPhasesIdBeforeCurrentPhase(Document doc)
    {
        // doc.Phases lists phases in project order, which this loop relies on.
        PhaseArray listOfPhases = doc.Phases;
        ElementId phaseId = doc.ActiveView.get_Parameter(BuiltInParameter.VIEW_PHASE).AsElementId();
        List<ElementId> phasesElementId = new List<ElementId>();
        foreach (Phase phase in listOfPhases)
        {
            // The loop stops at the view phase, so phases after it are never added. If the view
            // phase is not found, every phase is returned.
            if (phase.Id == phaseId) { break; }
            phasesElementId.Add(phase.Id);
        }
        return phasesElementId;
    }

    /// <summary>
    /// Gets the element is visible in view
    /// </summary>
    /// <param name="View"></param>
    /// <param name="el"></param>
    /// <returns></returns>
    public static bool IsElementVisibleInView(View View, Element el)
    {
        // Visibility is decided by asking a view-scoped collector whether it returns this one
        // element.
        Document doc = el.Document;
        ElementId elementId = el.Id;

        // The element id itself is matched through the ID_PARAM parameter, so only this element
        // can pass.
        FilterRule fElementIdRule = ParameterFilterRuleFactory.CreateEqualsRule(new ElementId(BuiltInParameter.ID_PARAM), elementId);
        ElementParameterFilter fElementId = new ElementParameterFilter(fElementIdRule);

        // An element without a category makes category null and the next line throws.
        var category = el.Category;
        // The category filter narrows the view collector before the id rule is tested.
        var categoryFilter = new ElementCategoryFilter(category.Id);

        return new FilteredElementCollector(doc, View.Id)
            .WhereElementIsNotElementType()
            .WherePasses(categoryFilter)
            .WherePasses(fElementId)
            .Any();
    }

    /// <summary>
    /// Gets the elements visible in view as Elment ID by Type
    /// </summary>
    /// <param name="doc"></param>
    /// <param name="typ"></param>
    /// <param name="CurrentView"></param>
    /// <returns></returns>
    public static List<ElementId> ElementIdVisible(Document doc, Type typ, View CurrentView = null)
    {
        List<ElementId> filteredElementIds = null;
        ElementClassFilter topographyFilter = null;
        ICollection<Element> collector = null;
        // A null view falls back to the active view, which the optional parameter defaults to.
        if (Information.IsNothing(CurrentView))
        {
            CurrentView = doc.ActiveView;
        }
        // An empty list is returned when no element of the type exists.
        filteredElementIds = new List<ElementId>();
       
        if (Information.IsNothing(collector))
        {
            topographyFilter = new ElementClassFilter(typ);
            FilteredElementCollector a = new FilteredElementCollector(doc);
            a.WherePasses(topographyFilter);
            collector = a.ToElements();
        }
        if (!Information.IsNothing(collector) && collector.Count > 0)
        {
            // Each element runs its own view collector, so the cost grows with the number of
            // elements of the type.
            filteredElementIds = collector.Where(t => IsElementVisibleInView(CurrentView, t)==true).Select(t => t.Id).ToList();
        }

        return filteredElementIds;
    }

    /// <summary>
    /// Gets the elements visible in view as Element Id by its BuiltInCategory
    /// </summary>
    /// <param name="doc"></param>
    /// <param name="category"></param>
    /// <param name="CurrentView"></param>
    /// <returns></returns>
    public static List<ElementId> ElementIdVisible(Document doc, BuiltInCategory category, View CurrentView = null)
    {
        List<ElementId> filteredElementIds = null;
        ElementCategoryFilter categoryFilter = null;
        ICollection<Element> collector = null;

        if (Information.IsNothing(CurrentView))
        {
            CurrentView = doc.ActiveView;
        }
        filteredElementIds = new List<ElementId>();

        if (Information.IsNothing(collector))
        {
            categoryFilter = new ElementCategoryFilter(category);
            FilteredElementCollector a = new FilteredElementCollector(doc);
            a.WherePasses(categoryFilter);
            collector = a.ToElements();
        }
        if (!Information.IsNothing(collector) && collector.Count > 0)
        {
            // Elements without a category cannot occur here, because the category filter already
            // requires one.
            filteredElementIds = collector.Where(t => IsElementVisibleInView(CurrentView, t) == true).Select(t => t.Id).ToList();
        }
        return filteredElementIds;
    }

    /// <summary>
    /// Gets the elements visible in view as Element Id by the List of Types
    /// </summary>
    /// <param name="doc"></param>
    /// <param name="lstTyp"></param>
    /// <param name="CurrentView"></param>
    /// <returns></returns>
    public static List<ElementId> ElementIdVisible(Document doc, List<Type> lstTyp, View CurrentView = null)
    {
        if (Information.IsNothing(CurrentView))
        {
            CurrentView = doc.ActiveView;
        }
        var elementIds = new List<ElementId>();
        // An element matching several listed types is checked and added once per type.
        foreach (var typ in lstTyp)
        {

            ElementClassFilter topographyFilter = null;
            ICollection<Element> collector = null;
            List<ElementId> filteredElementIds = null;
            if (Information.IsNothing(collector))
            {
                topographyFilter = new ElementClassFilter(typ);
                FilteredElementCollector a = new FilteredElementCollector(doc);
                a.WherePasses(topographyFilter);
                collector = a.ToElements();
            }
            if (!Information.IsNothing(collector) && collector.Count > 0)
            {
                // Every element is tested against the same resolved view.
                filteredElementIds = collector.Where(t => IsElementVisibleInView(CurrentView, t) == true).Select(t => t.Id).ToList();           
                if (!(Information.IsNothing(filteredElementIds)) && filteredElementIds.Count > 0)
                {
                    elementIds.AddRange(filteredElementIds);
                }
            }
        }
        return elementIds;
    }
}
