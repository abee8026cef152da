/*
 * Keeps a set of picked Revit elements and shows them, along with a Tab-cycled preview of the
 * hovered element's reference groups, in one of two ways chosen by UseSubTransactions. When it is
 * false, per-element view overrides are written and later restored from the overrides captured
 * before the first change. When it is true, overrides are skipped and curve geometry goes to a
 * CurveDirectServer. ProcessPick applies a pick by PickMode through AddItem and RemoveItem, then
 * ends any Tab cycle. UpdateSelection builds groups for CurrentElement once and advances one group
 * per later call. InitializeStyles creates the shared static styles.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using WizardPickObjects;
using WizardPickObjects.DirectContext.Management;
using WizardPickObjects.MultiPickObject;

///<summary>
///The Pick execution
///</summary>
internal sealed class PickHighlighter
{
    ///<summary>
    ///Document
    ///</summary>
    private readonly Document m_doc;

    ///<summary>
    ///UIDocument
    ///</summary>
    private readonly UIDocument m_uiDocument;

    ///<summary>
    ///Reference iterator for the workflow
    ///</summary>
    internal PickProcessorBase pickIterator;

    /// <summary>
    /// To use or not to use tab selecting option in this Application
    /// </summary>
    internal WizardPickObjects.MultiPickObject.PickProcessorOptions ProcessorOptions;

    /// <summary>
    /// original OverrideGraphicSettings per element
    /// </summary>
    private List<ValueTuple<ElementId, OverrideGraphicSettings>> m_elementsOverrideGraphic = new List<ValueTuple<ElementId, OverrideGraphicSettings>>();

    /// <summary>
    /// Selected elements
    /// </summary>
    private List<SelectedElement> m_elementsList = new List<SelectedElement>();

    ///<summary>
    /// Preselected Element
    ///</summary>
    public Element CurrentElement = null;

    ///<summary>
    ///Element selected
    ///</summary>
    public Element PreviousElement = null;

    /// <summary>
    /// Reference Iterations
    /// </summary>
    private int m_stepIteration = 0;

    /// <summary>
    /// List of curve reference iterations
    /// </summary>
    private List<List<Reference>> m_referenceGroups = new List<List<Autodesk.Revit.DB.Reference>>();

    /// <summary>
    /// Default element / marker / curve color
    /// </summary>
    public static GraphicsStyle PrimaryStyle;

    /// <summary>
    /// Default element / marker / curve color
    /// </summary>
    public static GraphicsStyle SecondaryStyle;

    /// <summary>
    /// Default element / marker / curve color
    /// </summary>
    public static GraphicsStyle CurveGraphicStyle;

    /// <summary>
    /// Id of a solid fill pattern found in the document; ApplyHighlightStyle uses it only when it
    /// is not InvalidElementId.
    /// </summary>
    ElementId m_solidFillPatternId = ElementId.InvalidElementId;
    /// <summary>
    /// Id of the solid line pattern, applied to previewed elements when it is valid.
    /// </summary>
    ElementId m_solidLinePatternId = ElementId.InvalidElementId;

    /// <summary>
    /// selected graphic style 
    /// </summary>
    public static (Color surfaceColor, Color outlineColor, bool extraTransparent) StyleColors;

    /// <summary>
    /// draw with d3
    /// </summary>
    private CurveDirectServer m_server;
    
    /// <summary>
    /// PickObjects Processor
    /// </summary>
    public PickHighlighter(Document doc, WizardPickObjects.MultiPickObject.PickProcessorOptions options)
    {
        m_doc = doc;
        // The active view and the open views used for overrides all come from this wrapper.
        m_uiDocument = new UIDocument(doc);
        ProcessorOptions = options;
        m_elementsList = new List<SelectedElement>();

        // options is dereferenced here without a null check, so a null options throws; the chosen
        // processor is what UpdateSelection asks for reference groups.
        pickIterator = options.UseDirectShapeCurvesIterating
            ? new GroupedReferencePicker(m_doc, ProcessorOptions)
            : new PickGroupProcessor(m_doc, ProcessorOptions);

        m_elementsOverrideGraphic = new List<(ElementId docId, OverrideGraphicSettings ogs)>();

        m_solidFillPatternId = HighlightHelper.FindSolidFillPatternId(doc);
        m_solidLinePatternId = LinePatternElement.GetSolidPatternId();
        // The curve server exists only in curve-server mode; otherwise m_server stays null and
        // every m_server?. call below does nothing.
        if (ProcessorOptions?.UseSubTransactions == true)
        {
            m_server = new CurveDirectServer(m_uiDocument);
        }
    }

    public void Suspend()
    {
        // Any exception from releasing the server is swallowed, so Suspend never throws to its
        // caller.
        try
        {
            m_server?.ReleaseResources();
        }
        catch
        {
        }
    }

    public void Resume()
    {
        try
        {
            // Registers before enabling, the reverse order of Shutdown; exceptions from either
            // step are swallowed.
            DirectContext3dRegistration.RegisterServer(m_server);
            m_server?.EnableServer();
        }
        catch
        {
        }
    }
    
    public void Shutdown()
    {
        try
        {
            // Disables before unregistering, then redraws all open views without the server.
            m_server?.DisableServer();

            DirectContext3dRegistration.UnregisterServer(m_server);
            m_uiDocument?.UpdateAllOpenViews();
        }
        catch
        {
        }
    }

    /// <summary>
    /// Define Default GraphicStyles
    /// </summary>
    /// <param name="doc"></param>
    /// <param name="options"></param>
    public static void InitializeStyles(Document doc, WizardPickObjects.MultiPickObject.PickProcessorOptions options)
    {
        // A configured id is looked up. A non-GraphicsStyle element yields null, and a thrown
        // lookup keeps the previous static value. Either way, an invalid result is replaced below.
        if (!options.DefaultCurvesGraphicStyleId.Equals(ElementId.InvalidElementId))
        {  
            try
            {
                CurveGraphicStyle = doc.GetElement(options.DefaultCurvesGraphicStyleId) as GraphicsStyle;
            }
            catch
            {
            }
        }

        // Starts a transaction when not in transaction mode, or in transaction mode when the
        // document is not already modifiable; otherwise the open one is used, and Commit runs only
        // if this call started it. Every document change in this class follows this pattern.
        var eTR = new RevitTransaction(doc, "Pick Process Direct Shape", options.UseSubTransactions);
        if (!eTR.IsTransactionMode() || (eTR.IsTransactionMode() && !doc.IsModifiable))
        {
            eTR.Start();
        }

        if (CurveGraphicStyle?.IsValidObject != true)
        {
            // Fallback curve style: a magenta Generic Models subcategory with line weight 1.
            CurveGraphicStyle = CreateGraphicStyle(doc, new Color(255, 0, 255), 1);
        }

        // The curve style category's projection line weight is shared by both new styles; a null
        // chain gives 0 through GetValueOrDefault.
        var weight = CurveGraphicStyle?.GraphicsStyleCategory?.GetLineWeight(GraphicsStyleType.Projection);
        int lineWeight = weight.GetValueOrDefault();
        // Each call creates two more subcategories, since every name gets a new Guid; the first
        // and second StyleColors colors are read here as their line colors.
        PrimaryStyle = CreateGraphicStyle(doc, StyleColors.Item1, lineWeight);
        SecondaryStyle = CreateGraphicStyle(doc, StyleColors.Item2, lineWeight);

        if (eTR.HasStarted())
        {
            eTR.Commit();
        }
    }

    private static GraphicsStyle CreateGraphicStyle(Document doc, Color color, int lineWeight)
    {
        // Builds a Generic Models subcategory whose projection color, weight and solid pattern
        // define the returned style. The Guid suffix keeps every name unique across calls. It
        // needs a modifiable document, which InitializeStyles arranges.
        var genericModelCategory = Category.GetCategory(doc, BuiltInCategory.OST_GenericModel);

        var cat = doc.Settings.Categories.NewSubcategory(genericModelCategory, "AAA_WizardIterateColors_" + Guid.NewGuid().ToString());
        cat.LineColor = color;
        cat.SetLineWeight(lineWeight, GraphicsStyleType.Projection);

        ElementId tLinePatternElement = Autodesk.Revit.DB.LinePatternElement.GetSolidPatternId();
        // get original instance of solid line pattern
        cat.SetLinePatternId(tLinePatternElement, GraphicsStyleType.Projection);

        var graphicsStyle = cat.GetGraphicsStyle(GraphicsStyleType.Projection);
        return graphicsStyle;
    }

    /// <summary>
    /// get the elements list selected
    /// </summary>
    /// <returns></returns>
    public List<SelectedElement> GetPickedItems()
    {
        // Returns the internal list itself, not a copy, so it reflects later picks.
        return m_elementsList;
    }

    /// <summary>
    /// set the selected list of elements
    /// </summary>
    /// <returns></returns>
    public void ProcessPick(List<SelectedElement> items, PickMode mode)
    {
        // remove bad ones
        items = items.Where(a => a != null).ToList();
        // An empty or all-null pick leaves the selection, the Tab iteration and CurrentElement
        // untouched.
        if (!CollectionHelper.HasItems(items))
        {
            return;
        }

        // Simple replaces, Ctrl adds, Shift removes and ShiftCtrl toggles; any other mode changes
        // nothing but still reaches the reset below.
        switch (mode)
        {
            case PickMode.Simple:
                this.ReplaceSelection(items);
                break;
            case PickMode.Ctrl:
                AddToSelection(items);
                break;
            case PickMode.Shift:
                RemoveFromSelection(items);
                break;
            case PickMode.ShiftCtrl:
                ToggleSelection(items);
                break;
        }

        // Ends any Tab iteration so the next UpdateSelection rebuilds its groups, and clears the
        // hover target.
        ResetSelection();

        CurrentElement = null;

        // In curve-server mode the server receives the picked elements' curves.
        if (ProcessorOptions?.UseSubTransactions == true)
        {
            RefreshPreviewCurves();
        }
    }

    /// <summary>
    /// send the curves of the picked elements to the server
    /// </summary>
    private void RefreshPreviewCurves()
    {
        if (ProcessorOptions?.UseSubTransactions == true)
        {
            // All is true for an empty selection, so clearing the selection sends an empty curve
            // list; entries always hold an element because AddItem rejects missing ones.
            bool allCurvesSelected = m_elementsList.All(a => a.element != null);
            if (allCurvesSelected)
            {
                var elementsOld = m_elementsList
                    .ToList();

                var lst =
                    new List<Curve>();
                foreach (var elem in elementsOld)
                {
                    // Only geometry objects that are Curve instances are kept; solids and other
                    // geometry are ignored.
                    lst.AddRange(elem.element.get_Geometry(new Options()).OfType<Curve>().ToList())
                        ;
                }

                m_server?.SetModelCurves(lst);
            }
        }
    }

    /// <summary>
    /// replace the picked elements by the new ones
    /// </summary>
    /// <param name="items"></param>
    private void ReplaceSelection(List<SelectedElement> items)
    {
        // Items without an element are dropped; if none remain, the current selection is kept
        // rather than cleared.
        items = items.Where(a => a.element != null).ToList();
        if (!CollectionHelper.HasItems(items))
        {
            return;
        }

        var eTR = new RevitTransaction(m_doc, "Element Selected Up", ProcessorOptions.UseSubTransactions);
        if (!eTR.IsTransactionMode() || (eTR.IsTransactionMode() && !m_doc.IsModifiable))
        {
            eTR.Start();
        }

        // Each RemoveItem restores stored overrides and removes the first entry, so the loop ends
        // when the list is empty.
        while (CollectionHelper.HasItems(m_elementsList))
        {
            RemoveItem(m_elementsList.First());
        }

        // Duplicates in items are not filtered here, so the same element can be added twice.
        for (var i = 0; i < items.Count; i++)
        {
            this.AddItem(items[i]);
        }

        if (eTR.HasStarted())
        {
            eTR.Commit();
        }
    }

    /// <summary>
    /// add the elements that are not picked yet
    /// </summary>
    /// <param name="items"></param>
    private void AddToSelection(List<SelectedElement> items)
    {
        items = items.Where(a => a.element != null).ToList();
        if (!CollectionHelper.HasItems(items))
        {
            return;
        }

        var eTR = new RevitTransaction(m_doc, "Element Selected Down", ProcessorOptions.UseSubTransactions);
        if (!eTR.IsTransactionMode() || (eTR.IsTransactionMode() && !m_doc.IsModifiable))
        {
            eTR.Start();
        }

        foreach (var item in items)
        {
            // Matching is by ElementId, and AddItem appends as the loop goes, so a second copy of
            // an element in items is found here and skipped.
            var itemOriginal = m_elementsList?.FirstOrDefault(a => a.element?.Id.Equals(item.element.Id) == true);
            if (itemOriginal != null)
            {
                //We cannot pick a selected element again
            }
            else
            {
                this.AddItem(item);
            }
        }

        if (eTR.HasStarted())
        {
            eTR.Commit();
        }
    }

    /// <summary>
    /// remove the elements that are already picked
    /// </summary>
    /// <param name="items"></param>
    private void RemoveFromSelection(List<SelectedElement> items)
    {
        items = items.Where(a => a.element != null).ToList();
        if (!CollectionHelper.HasItems(items))
        {
            return;
        }

        var eTR = new RevitTransaction(m_doc, "Element Selected Up", ProcessorOptions.UseSubTransactions);
        if (!eTR.IsTransactionMode() || (eTR.IsTransactionMode() && !m_doc.IsModifiable))
        {
            eTR.Start();
        }

        foreach (var item in items)
        {
            // Removal uses the picked entry found by Id, not the incoming item.
            var itemOriginal = m_elementsList?.FirstOrDefault(a => a.element?.Id.Equals(item.element.Id) == true);
            if (itemOriginal == null)
            {
                //Only picked elements can be removed
            }
            else
            {
                RemoveItem(itemOriginal);
            }
        }

        if (eTR.HasStarted())
        {
            eTR.Commit();
        }
    }

    /// <summary>
    /// add the elements not picked and remove the picked ones
    /// </summary>
    /// <param name="items"></param>
    private void ToggleSelection(List<SelectedElement> items)
    {
        items = items.Where(a => a.element != null).ToList();
        if (!CollectionHelper.HasItems(items))
        {
            return;
        }

        var eTR = new RevitTransaction(m_doc, "Element Selected Up", ProcessorOptions.UseSubTransactions);
        if (!eTR.IsTransactionMode() || (eTR.IsTransactionMode() && !m_doc.IsModifiable))
        {
            eTR.Start();
        }

        // Toggling checks the list as it changes: for items [A, A] with A unpicked, the first adds
        // A and the second removes it, leaving A unpicked.
        for (int i = 0; i < items.Count; i++)
        {
            var item = items[i];
            var itemOriginal = m_elementsList?.FirstOrDefault(a => a.element?.Id.Equals(item.element.Id) == true);
            if (itemOriginal == null)
            {
                this.AddItem(items[i]);
            }
            else
            {
                RemoveItem(itemOriginal);
            }
        }

        if (eTR.HasStarted())
        {
            eTR.Commit();
        }
    }

    /// <summary>
    /// Store the original graphics, highlight and add the element
    /// </summary>
    /// <param name="selected"></param>
    private void AddItem(SelectedElement selected)
    {
        // Missing or invalid elements are skipped, so every entry in the list holds an element
        // that was valid when added.
        if (selected?.element?.IsValidObject != true)
        {
            return;
        }

        // The original overrides are captured before highlighting changes them; only the first
        // capture per Id is kept.
        this.StoreElementOverride(selected.element);
        this.HighlightElements(new List<Element>() { selected.element });

        m_elementsList?.Add(selected);
    }

    /// <summary>
    /// restore the original graphics and remove the element from the picked list.
    /// </summary>
    private void RemoveItem(SelectedElement selected)
    {
        // Overrides are restored first; the Id lookup then removes the first entry with that
        // element's Id, if any.
        this.RestoreElementOverrides(new List<Element>() { selected.element }, null);

        var selElem = m_elementsList?.FirstOrDefault(a => a.element?.Id.Equals(selected.element.Id) == true);
        if (selElem == null)
        {
            return;
        }

        m_elementsList?.Remove(selElem);
    }

    public void ClearPickedItems()
    {
        // Removes every picked element in one transaction, restoring each one's stored overrides;
        // the Tab iteration state is not touched.
        var eTR = new RevitTransaction(m_doc, "Element Selected Up", ProcessorOptions.UseSubTransactions);
        if (!eTR.IsTransactionMode() || (eTR.IsTransactionMode() && !m_doc.IsModifiable))
        {
            eTR.Start();
        }

        while (CollectionHelper.HasItems(m_elementsList))
        {
            RemoveItem(m_elementsList.First());
        }

        if (eTR.HasStarted())
        {
            eTR.Commit();
        }
    }


    /// <summary>
    /// draw one element with another color
    /// </summary>
    /// <param name="elements"></param>
    private void HighlightElements(List<Element> elements)
    {
        // Only valid elements with a LocationCurve are highlighted; others are ignored.
        elements = elements.Where(a => a.IsValidObject && a.Location is LocationCurve).ToList();
        if (!CollectionHelper.HasItems(elements))
        {
            return;
        }

        var eTR = new RevitTransaction(m_doc, "Element Color", ProcessorOptions.UseSubTransactions);
        if (!eTR.IsTransactionMode() || (eTR.IsTransactionMode() && !m_doc.IsModifiable))
        {
            eTR.Start();
        }

        // View overrides are written only when the curve server is off; in server mode only the
        // transaction is opened and committed.
        if (!ProcessorOptions.UseSubTransactions )
        {
            foreach (Element elem in elements.ToList())
            {
                // Starts from the element's current overrides in the active view so unrelated
                // settings survive; if that view does not allow overrides, a blank settings object
                // is used.
                var newOverrideGraphicSettings = m_uiDocument?.ActiveGraphicalView?.AreGraphicsOverridesAllowed() == true
                    ? m_uiDocument.ActiveGraphicalView.GetElementOverrides(elem.Id)
                    : new OverrideGraphicSettings();

                this.ApplyHighlightStyle(newOverrideGraphicSettings);
                if (m_uiDocument != null)
                {
                    RevitExtensions.ApplyElementOverride(m_uiDocument, elem, newOverrideGraphicSettings);
                }
            }
        }

        if (eTR.HasStarted())
        {
            eTR.Commit();
        }
    }

    /// <summary>
    /// restore the original graphics of the elements in the open views
    /// </summary>
    /// <param name="elements"></param>
    /// <param name="backUp"></param>
    private void RestoreElementOverrides(List<Element> elements, OverrideGraphicSettings backUp)
    {
        // Like HighlightElements, only elements with a LocationCurve are handled.
        elements = elements.Where(a => a.Location is LocationCurve).ToList();
        if (!CollectionHelper.HasItems(elements))
        {
            return;
        }

        var eTR = new RevitTransaction(m_doc, "Element Color", ProcessorOptions.UseSubTransactions);
        if (!eTR.IsTransactionMode() || (eTR.IsTransactionMode() && !m_doc.IsModifiable))
        {
            eTR.Start();
        }

        if (!ProcessorOptions.UseSubTransactions )
        {
            // Every open view that allows overrides is reset, not only the active one; this lazy
            // query runs again for each element.
            var curvesToUnlight = m_uiDocument?.GetOpenUIViews()
                    .Select(this.GetView)
                    .OfType<View>().Where( a=> a.AreGraphicsOverridesAllowed());

            foreach (Element elem in elements )
            {
                foreach (var uiView in curvesToUnlight)
                {
                    var ogs = new OverrideGraphicSettings();
                    if (backUp == null)
                    {
                        // With no backUp, the override stored from the active view is used; an
                        // element with no stored entry keeps the blank OverrideGraphicSettings,
                        // which clears its overrides in each of those views.
                        var original = m_elementsOverrideGraphic?.FirstOrDefault(a => a.Item1.Equals(elem.Id))
                            .Item2;
                        if (original != null)
                        {
                            ogs = original;
                        }
                    }
                    else
                    {
                        ogs = backUp;
                    }

                    if (ogs != null)
                    {
                        uiView?.SetElementOverrides(elem.Id, ogs);
                    }
                }
            }
        }

        if (eTR.HasStarted())
        {
            eTR.Commit();
        }
    }

    /// <summary>
    /// Store the original override graphic for an element
    /// </summary>
    /// <param name="element"></param>
    private void StoreElementOverride(Element element)
    {
        // Captures only when the element and active view are valid and the Id is not stored yet;
        // no method here removes entries, so the first capture is what gets restored for the
        // object's lifetime.
        if (element?.IsValidObject == true && m_uiDocument.ActiveGraphicalView?.IsValidObject == true
            && !m_elementsOverrideGraphic.Any(a => a.Item1.Equals(element.Id)))
        {
            var tOGS = m_uiDocument?.ActiveGraphicalView?.GetElementOverrides(element.Id);
            if (tOGS?.IsValidObject == true)
            {
                m_elementsOverrideGraphic?.Add(new ValueTuple<ElementId, OverrideGraphicSettings>(element.Id, tOGS));
            }
        }
    }

    /// <summary>
    /// set the element color and reset its color
    /// </summary>
    /// <param name="ogs"></param>
    private void ApplyHighlightStyle(OverrideGraphicSettings ogs)
    {
        // Pick highlight: weight 5, and the first StyleColors color for lines and both surface
        // pattern colors.
        ogs.SetProjectionLineWeight(5);
        ogs.SetProjectionLineColor(StyleColors.Item1);

        ogs.SetSurfaceBackgroundPatternColor(StyleColors.Item1);
        ogs.SetSurfaceForegroundPatternColor(StyleColors.Item1);

        // True only when a solid fill pattern was found; otherwise the surface pattern ids stay as
        // they were.
        bool overrideElements = !m_solidFillPatternId?.Equals(ElementId.InvalidElementId) == true;
        if (overrideElements)
        {
            ogs.SetSurfaceBackgroundPatternId(m_solidFillPatternId);
            ogs.SetSurfaceForegroundPatternId(m_solidFillPatternId);
        }

        // extraTransparent fixes surface transparency at 50; otherwise 10 is added to the current
        // value, capped at 100, e.g. 95 gives 105, which becomes 100.
        if (StyleColors.Item3)
        {
            ogs.SetSurfaceTransparency(50);
        }
        else
        {
            int newVal = ogs.Transparency + 10;
            if (newVal >= 100)
            {
                newVal = 100;
            }

            ogs.SetSurfaceTransparency(newVal);
        }
    }

    /// <summary>
    /// we get selected element, and all its references;
    /// an Element has lot of references,
    /// we set the user Pick Mode using the visible faces and the invisibles.
    /// The user ca iterate using the Tab Key.
    /// </summary>
    public void UpdateSelection()
    {
        // && binds tighter than ||. The guard therefore needs a valid CurrentElement and Tab
        // iteration on. It also needs either a LocationCurve element outside DirectShape mode or a
        // DirectShape element in that mode.
        if (CurrentElement?.IsValidObject != true
            || ProcessorOptions?.IteratingOverElementsByTab != true
            || CurrentElement?.Location is LocationCurve == false && ProcessorOptions?.UseDirectShapeCurvesIterating != true
            || ProcessorOptions?.UseDirectShapeCurvesIterating == true && CurrentElement is DirectShape == false
           )
        {
            return;
        }

        // Remembers the group shown before this call so it can be unhighlighted below; after a
        // rebuild this old index is applied to the new groups.
        int lastRefIteratedDocId = m_stepIteration;
        // A new hover target or an empty group list triggers a rebuild; PreviousElement is
        // dereferenced here, so it must be non-null when this line runs.
        if (!CurrentElement.IsValidObject || !CurrentElement.Id.Equals(PreviousElement.Id) || !CollectionHelper.HasItems(m_referenceGroups))
        {
            m_stepIteration = 0;
            // Groups are ordered from fewest to most references with empty ones dropped, and the
            // whole-element reference is appended last; sizes 3, 1 and 0 become 1, 3, then the
            // element group, three steps in all.
            m_referenceGroups = pickIterator?.GetGroupedReferences(new Reference(CurrentElement))
                .OrderBy(a => a.Count).Where(a => a.Any()).ToList();

            m_referenceGroups.Add(new List<Autodesk.Revit.DB.Reference>()
                { new Autodesk.Revit.DB.Reference(CurrentElement) });

            // In override mode the original overrides of each distinct element across all groups
            // are captured once, before any preview changes them.
            if (ProcessorOptions?.UseSubTransactions != true)
            {
                //Only First time
                var referencesToHover = m_referenceGroups.SelectMany(a => a)
                    .GroupBy(a => a.ElementId).Select(a => a.First());
                foreach (Reference referenceHover in referencesToHover)
                {
                    this.StoreElementOverride(m_doc.GetElement(referenceHover));
                }
            }
        }
        else
        {
            // Each later call advances one group and wraps; with three groups, step 2 goes back to
            // 0.
            m_stepIteration = m_stepIteration + 1 < m_referenceGroups.Count
                ? m_stepIteration + 1
                : 0;
        }

        if (!CollectionHelper.HasItems(m_referenceGroups))
        {
            return;
        }

        var elementsToUnSelect = new List<Element>();
        // The previous group loses its preview, and those of its elements that are picked get the
        // pick highlight back.
        if (lastRefIteratedDocId > -1 && lastRefIteratedDocId < m_referenceGroups.Count)
        {
            elementsToUnSelect = m_referenceGroups[lastRefIteratedDocId]
                .Select(this.GetElement).Where(a => a != null).ToList ();
            this.RestoreElementOverrides(elementsToUnSelect, null);
            this.HighlightElements(elementsToUnSelect.Where(this.IsPickedElement).ToList());
        }

        // The current group is then drawn with the preview style.
        var elementsToSelect = m_referenceGroups[m_stepIteration]
            .Select(this.GetIteratedElement).ToList();
        this.PreviewElements(elementsToSelect ) ;
    }

    /// <summary>
    /// set another color to an element
    /// </summary>
    /// <param name="elements"></param>
    private void PreviewElements(List<Element> elements)
    {
        // References that resolve to no element are dropped before previewing.
        elements = elements.Where(a => a != null).ToList();
        if (!CollectionHelper.HasItems(elements))
        {
            return;
        }

        var eTR = new RevitTransaction(m_doc, "Element Color", ProcessorOptions.UseSubTransactions);
        if (!eTR.IsTransactionMode() || (eTR.IsTransactionMode() && !m_doc.IsModifiable))
        {
            eTR.Start();
        }

        if (!ProcessorOptions.UseSubTransactions)
        {
            foreach (Element elem in elements.ToList())
            {
                // Same base as HighlightElements, but preview sets only a solid line pattern,
                // weight 5 and the second StyleColors color, with no fill pattern or transparency.
                var newOverrideGraphicSettings = m_uiDocument?.ActiveGraphicalView?.AreGraphicsOverridesAllowed() == true
                    ? m_uiDocument.ActiveGraphicalView.GetElementOverrides(elem.Id)
                    : new OverrideGraphicSettings();

                if (!m_solidLinePatternId.Equals(ElementId.InvalidElementId))
                {
                    newOverrideGraphicSettings.SetProjectionLinePatternId(m_solidLinePatternId);
                }

                newOverrideGraphicSettings.SetProjectionLineWeight(5);
                newOverrideGraphicSettings.SetProjectionLineColor(StyleColors.Item2);
                newOverrideGraphicSettings.SetSurfaceBackgroundPatternColor(StyleColors.Item2);
                newOverrideGraphicSettings.SetSurfaceForegroundPatternColor(StyleColors.Item2);
                if (m_uiDocument != null)
                {
                    RevitExtensions.ApplyElementOverride(m_uiDocument, elem, newOverrideGraphicSettings);
                }
            }
        }
        else
        {
            // In curve-server mode the preview is sent only when every previewed element is still
            // valid.
            var allCurvesSelected =
                elements.All(a => a.IsValidObject);
            // Picked elements that are being previewed are left out of the model curves, so they
            // are sent only as preview curves.
            if (allCurvesSelected)
            {
                var excludedIds = elements.Select(a => a.Id).ToList();
                var lstElements = m_elementsList.Where(a => !excludedIds.Contains(a.element.Id)).Select(a => a.element).ToList();

                var lst = new List<Curve>();
                foreach (var elem in lstElements)
                {
                    lst.AddRange(elem.get_Geometry(new Options()).OfType<Curve>().ToList());
                }

                m_server?.SetModelCurves(lst);

                var lstSelectedCurves = new List<Curve>();
                foreach (var elem in elements)
                {
                    lstSelectedCurves.AddRange(elem.get_Geometry(new Options()).OfType<Curve>().ToList());
                }

                m_server?.SetPreviewCurves(lstSelectedCurves);
            }
        }

        if (eTR.HasStarted())
        {
            eTR.Commit();
        }
    }

    /// <summary>
    /// get the elements of the current iteration step
    /// </summary>
    /// <returns></returns>
    public List<Element> GetCurrentElements()
    {
        try
        {
            // The step is range-checked, and any exception while resolving references is
            // swallowed, giving an empty list.
            if (m_stepIteration > -1 && m_stepIteration < m_referenceGroups.Count)
            {
                return m_referenceGroups[m_stepIteration].Select(this.GetCurrentIterationElement).ToList();
            }
        }
        catch
        {
        }

        return new List<Element>();
    }

    ///<summary>
    ///restore the iterated elements and restart the iteration
    ///</summary>
    public void ResetSelection()
    {
        // Restores the group shown by the Tab iteration and re-highlights its picked elements,
        // then clears the groups so the next UpdateSelection rebuilds them; in server mode the
        // preview curves are emptied and the picked curves sent again.
        List<Element> elements = GetCurrentElements();
        this.RestoreElementOverrides(elements, null);
        this.HighlightElements(elements.Where(this.IsSelectedElement).ToList());
        m_stepIteration = 0;
        m_referenceGroups?.Clear();
        m_server?.SetPreviewCurves(new List<Curve>());
        RefreshPreviewCurves();
    }

    private View GetView(UIView uiView)
    {
        // Maps an open UIView to its View element; the as cast gives null when the id is not a
        // View.
        return m_doc.GetElement(uiView.ViewId) as View;
    }

    private Element GetElement(Reference reference)
    {
        // Resolves a reference to its element; GetIteratedElement and GetCurrentIterationElement
        // do the same lookup.
        return m_doc.GetElement(reference);
    }

    private bool IsPickedElement(Element element)
    {
        // Picked-list membership by ElementId; IsSelectedElement performs the same check.
        return m_elementsList.Any(a => a.element.Id.Equals(element.Id));
    }

    private Element GetIteratedElement(Reference reference)
    {
        return m_doc.GetElement(reference);
    }

    private Element GetCurrentIterationElement(Reference reference)
    {
        return m_doc.GetElement(reference);
    }

    private bool IsSelectedElement(Element element)
    {
        return m_elementsList.Any(a => a.element.Id.Equals(element.Id));
    }
}
