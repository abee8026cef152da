/*
 * Runs one interactive point pick in Revit and turns it into a chain of model curves, a single
 * model curve, a text note reference, or a request to draw a line. In elevation mode, the filter's
 * Selected event drives OnElementSelected. When no section box is active, that handler highlights
 * the chain found by RevitChainElementsCollector and stores the chain's unique ids, which become
 * the pick's result. Overrides replaced by the highlight are kept and written back before each new
 * highlight and again when the pick ends. The hook organiser is registered before the pick and
 * unregistered on every exit path.
 */
namespace ML2.NewPickObjectAndOptionsBar.MLSelection
{
    using Autodesk.Revit.Exceptions;
    using Autodesk.Revit.UI;
    using Autodesk.Revit.UI.Selection;
    using Autodesk.Revit.DB;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ML2.NewPickObjectAndOptionsBar.Handlers;
    using ML2.NewPickObjectAndOptionsBar.MultipleLinesSelection;
    using ML2.NewPickObjectAndOptionsBar.SelectionFilters;
    using ML2.Entities.Selection.Filters;

    public class MLSelectionProvider
    {
        /// <summary>
        /// Maps each highlighted element to the override it had before highlighting. It is empty
        /// whenever no chain is highlighted.
        /// </summary>
        private readonly IDictionary<ElementId, OverrideGraphicSettings> originalOverrides = new Dictionary<ElementId, OverrideGraphicSettings>();
        private readonly HookOrganiser hookOrganiser;
        private readonly RevitChainElementsCollector chainElementsCollector;
        private readonly OverrideGraphicSettings highlightOverrides;
        private UIDocument uiDocument;
        /// <summary>
        /// Unique ids of the last highlighted chain, in collector order. The list is replaced with
        /// an empty one when the hovered element fails the filter or forms a one-element chain.
        /// </summary>
        private IList<string> chainedElementIds = (IList<string>)new List<string>();
        /// <summary>
        /// Last element reported by the filter. It serves as a fallback when the final pick in
        /// elevation mode lands on something that is not a model curve.
        /// </summary>
        private Reference lastReference = (Reference)null;
        
        public MLSelectionProvider(UIDocument uidoc, RevitChainElementsCollector chainElementsCollector, HookOrganiser hookOrganiser)
        {
            this.uiDocument = uidoc;
            this.chainElementsCollector = chainElementsCollector;
            this.hookOrganiser = hookOrganiser;
            // Built once and reused for every highlight: projection lines become blue (0, 0, 200)
            // at weight 2.
            this.highlightOverrides = new OverrideGraphicSettings();
            this.highlightOverrides.SetProjectionLineColor(new Color((byte) 0, (byte) 0, (byte) 200));
            this.highlightOverrides.SetProjectionLineWeight(2);
        }

        /// <summary>
        /// Every path leaves the Line slot null. The curves and reference are null when a line must
        /// be drawn or nothing was picked. The curves are an empty sequence on cancel or internal
        /// error, and null with a reference for a text note.
        /// </summary>
        public (IEnumerable<ModelCurve>, Autodesk.Revit.DB.Line, Reference) SelectModelCurvesChain(
            bool isSetElevation)
        {
            Reference reference;
            Autodesk.Revit.DB.Element element;
            Document document;
            ISelectionFilter isf = null;
            bool needsDrawing;
            // Only the elevation-mode filter is subscribed, so hover highlighting happens only
            // when isSetElevation is true.
            if (isSetElevation)
            {
                ModelCurvesSelectionFilter modelCurvesSelectionFilter = new ModelCurvesSelectionFilter(this.uiDocument);
                modelCurvesSelectionFilter.Selected += new EventHandler<ElementSelectionEventArgs>(this.OnElementSelected);
                isf = (ISelectionFilter) modelCurvesSelectionFilter;
            }
            else
                isf = (ISelectionFilter) new ModelLinesSelectionFilter(this.uiDocument);
            document = this.uiDocument.Document;
            try
            {
                // Registering inside the try means the finally block unregisters the hook even
                // when the pick throws.
                this.hookOrganiser.Register();
                // Pressing Escape makes PickObject throw OperationCanceledException, which is
                // handled below.
                reference = this.uiDocument.Selection.PickObject(ObjectType.PointOnElement, isf,"Win_&Doors_&Curtains...select walls, model lines, sketch lines or press Escape.");
                needsDrawing = false;
                if (reference != null)
                {
                    element = document.GetElement(reference);
                    if (element != (Autodesk.Revit.DB.Element)null)
                    {
                        if (isSetElevation)
                        {
                            // A pick that is not a model curve falls back to the last hovered
                            // model curve. If there is none, the picked point is handed to
                            // ApplicationSettings as a line-drawing request.
                            if (!(element is ModelCurve))
                            {
                                Autodesk.Revit.DB.Element element1 = document.GetElement(this.lastReference);
                                if (element1 is ModelCurve && this.lastReference.GlobalPoint != null)
                                    reference = this.lastReference;
                                else
                                {
                                    ApplicationSettings.PickedPointForDrawing = reference.GlobalPoint;
                                    ApplicationSettings.NeedToDrawLine = NeedToDrawLine.DrawLine;
                                    needsDrawing = true;
                                }
                            }
                        }
                        else if (!(element is TextNote) && !(element is ModelCurve))
                        {
                            ApplicationSettings.PickedPointForDrawing = reference.GlobalPoint;
                            ApplicationSettings.NeedToDrawLine = NeedToDrawLine.DrawLine;
                            needsDrawing = true;
                        }
                    }
                    // The all-null tuple tells the caller to read the drawing request from
                    // ApplicationSettings.
                    if (needsDrawing)
                        return ((IEnumerable<ModelCurve>) null, (Autodesk.Revit.DB.Line) null, (Reference) null);
                    if (element is TextNote)
                        return ((IEnumerable<ModelCurve>) null, (Autodesk.Revit.DB.Line) null, reference);
                    IList<ModelCurve> collection;
                    if (isSetElevation)
                    {
                        // The result is the stored hover chain rather than the picked element. For
                        // example, hovering over a chain of three lines and clicking one returns
                        // all three; an empty chain gives an empty list.
                        collection = (IList<ModelCurve>)this.chainedElementIds.Select<string, Autodesk.Revit.DB.Element>(id => document.GetElement(id)).Cast<ModelCurve>().ToList<ModelCurve>();
                    }
                    else
                    {
                        collection = (IList<ModelCurve>) new List<ModelCurve>();
                        collection.Add(element as ModelCurve);
                    }
                    return ((IEnumerable<ModelCurve>) collection, (Autodesk.Revit.DB.Line) null, reference);
                }
                return ((IEnumerable<ModelCurve>) null, (Autodesk.Revit.DB.Line) null, (Reference) null);
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                // Cancel yields an empty sequence, not null, so it can be told apart from the
                // all-null drawing result.
                return (Enumerable.Empty<ModelCurve>(), (Autodesk.Revit.DB.Line) null, (Reference) null);
            }
            catch (InternalException)
            {
                return (Enumerable.Empty<ModelCurve>(), (Autodesk.Revit.DB.Line) null, (Reference) null);
            }
            finally
            {
                // The saved overrides are written back, so the highlight colours leave the view
                // when the pick ends.
                if (this.originalOverrides.Count > 0)
                {
                    // View overrides change the document, so restoring them needs its own
                    // transaction.
                    using (Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(this.uiDocument.Document))
                    {
                        transaction.Start("clear graphics");
                        foreach (KeyValuePair<ElementId, OverrideGraphicSettings> keyValuePair in this.originalOverrides)
                            this.uiDocument.ActiveGraphicalView.SetElementOverrides(keyValuePair.Key, keyValuePair.Value);
                        transaction.Commit();
                    }
                }
                // Clearing here means the next call starts with nothing to restore.
                this.originalOverrides.Clear();
                this.hookOrganiser.Unregister();
            }
        }

        /// <summary>
        /// With a 3D section box active, only the reference is recorded. No highlight is drawn, and
        /// chainedElementIds keeps its previous contents.
        /// </summary>
        private void OnElementSelected(object sender, ElementSelectionEventArgs e)
        {
            bool isSectionBoxActive = false;
            Autodesk.Revit.DB.View3D view3D = this.uiDocument.ActiveGraphicalView as Autodesk.Revit.DB.View3D;
            if (view3D != null)
                isSectionBoxActive = view3D.IsSectionBoxActive;
            if (!isSectionBoxActive)
            {
                // Assimilate merges the restore and highlight transactions into one undo entry.
                using (Autodesk.Revit.DB.TransactionGroup transactionGroup = new Autodesk.Revit.DB.TransactionGroup(this.uiDocument.Document))
                {
                    transactionGroup.Start("Highlight elements");
                    this.HighlightChain(e.Element, e.IsFilterPassed);
                    transactionGroup.Assimilate();
                }
            }
            else
            {
                this.lastReference = e.Element == (Autodesk.Revit.DB.Element) null ? (Reference) null : new Reference(e.Element);
            }
        }

        /// <summary>
        /// Restores the previous highlight, records the new reference, then either resets the
        /// collector or highlights and stores the new chain.
        /// </summary>
        private void HighlightChain(Autodesk.Revit.DB.Element element, bool isFilterPassed)
        {
            Autodesk.Revit.DB.View activeGraphicalView = this.uiDocument.ActiveGraphicalView;
            // In views that forbid overrides, nothing changes, including lastReference and the
            // stored chain.
            if (!activeGraphicalView.AreGraphicsOverridesAllowed())
                return;
            using (Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(this.uiDocument.Document))
            {
                transaction.Start("clear graphics");
                foreach (KeyValuePair<ElementId, OverrideGraphicSettings> keyValuePair in (IEnumerable<KeyValuePair<ElementId, OverrideGraphicSettings>>) this.originalOverrides)
                    activeGraphicalView.SetElementOverrides(keyValuePair.Key, keyValuePair.Value);
                transaction.Commit();
            }
            this.originalOverrides.Clear();
            this.lastReference = element == (Autodesk.Revit.DB.Element) null ? (Reference) null : new Reference(element);
            // A null or filtered-out element resets the collector's level and empties the chain,
            // so a later elevation pick returns no curves.
            if (element == (Autodesk.Revit.DB.Element) null || !isFilterPassed)
            {
                this.chainElementsCollector.ResetCurrentSelection();
                this.chainedElementIds = (IList<string>) new List<string>();
            }
            else
            {
                List<ElementId> list = this.chainElementsCollector.FindChainedElements(this.lastReference).ToList<ElementId>();
                // A chain of one element is not highlighted and leaves an empty stored chain.
                if (list.Count == 1)
                {
                    this.chainedElementIds = (IList<string>) new List<string>();
                }
                else
                {
                    using (Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(this.uiDocument.Document))
                    {
                        transaction.Start("set graphics");
                        foreach (ElementId key in list)
                        {
                            // Each original override is saved before being replaced, so a later
                            // restore can put it back.
                            this.originalOverrides.Add(key, activeGraphicalView.GetElementOverrides(key));
                            activeGraphicalView.SetElementOverrides(key, this.highlightOverrides);
                        }
                        transaction.Commit();
                    }
                    // Element ids are turned into unique ids, which SelectModelCurvesChain later
                    // resolves through GetElement.
                    List<string> list1 = list.Select<ElementId, string>((Func<ElementId, string>) (t => this.uiDocument.Document.GetElement(t).UniqueId)).ToList<string>();
                    // The stored chain is replaced whenever the new one differs, so it always
                    // matches the highlighted chain.
                    if (!list1.SequenceEqual<string>(this.chainedElementIds))
                        this.chainedElementIds = (IList<string>) list1;
                }
            }
        }
    }
}
