/*
 * Lets a user pick model curves in the active Revit document and returns the whole chain of curves
 * connected to the picked one. It can also prompt for an isogypsum or its text, and read the
 * curves already selected. A prototype instance holds the factories and is cloned per UIDocument
 * through Create, so `_uidoc` must be set that way before any selection method runs. While
 * picking, the chain under the cursor can be highlighted by temporary graphic overrides. The prior
 * overrides are remembered in a dictionary so they can be restored, and the pick's transaction
 * group is rolled back at the end so no override stays in the model.
 */
namespace ML.Entities.Selection {
    using ML.Entities.ElementChain;
    using ML.Entities.Selection.Filters;
    using ML.Services;
    using System.Collections.Generic;
    using System.Linq;
    using Autodesk.Revit.Exceptions;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using Autodesk.Revit.UI.Selection;

    public class RevitDocumentSelector : IDocumentSelector, IDocumentSelectorPrototype {
        private readonly ISelectionFiltersFactory _selectionFiltersFactory;
        private readonly ITransactionFactory _transactionFactory;
        private readonly IChainElementsCollector _chainElementsCollector;
        /// <summary>
        /// Highlight applied to a hovered chain: projection lines in RGB (0,0,200) with line weight
        /// 2.
        /// </summary>
        private readonly OverrideGraphicSettings _selectedElementOverrideGraphicSettings;
        /// <summary>
        /// Maps each highlighted element id to the override it had before highlighting, so the next
        /// hover can restore it.
        /// </summary>
        private readonly IDictionary<ElementId, OverrideGraphicSettings> _previousGraphicOverridesSettings;
        private UIDocument _uidoc;

        public RevitDocumentSelector(
                ISelectionFiltersFactory selectionFiltersFactory,
                ITransactionFactory transactionFactory,
                IChainElementsCollector chainElementsCollector) {
            _selectionFiltersFactory = selectionFiltersFactory;
            _transactionFactory = transactionFactory;
            _chainElementsCollector = chainElementsCollector;
            _previousGraphicOverridesSettings = new Dictionary<ElementId, OverrideGraphicSettings>();

            _selectedElementOverrideGraphicSettings = new OverrideGraphicSettings();
            _selectedElementOverrideGraphicSettings.SetProjectionLineColor(new Color(0, 0, 200));
            _selectedElementOverrideGraphicSettings.SetProjectionLineWeight(2);
        }


        public IDocumentSelector Create(UIDocument uidoc) {
            // MemberwiseClone is shallow, so every clone shares this instance's filter factory,
            // transaction factory, collector, highlight settings and override dictionary; only
            // `_uidoc` differs.
            var clone = (RevitDocumentSelector)this.MemberwiseClone();
            clone._uidoc = uidoc;
            return clone;
        }
        public IEnumerable<ModelCurve> GetSelectedModelCurves() {
            var filter = _selectionFiltersFactory.CreateModelLinesSelectionFilter();
            // The query is deferred, so the selection is read when the caller enumerates the
            // result, not when this method returns. Elements rejected by the model-lines filter or
            // not of type ModelCurve are dropped.
            var modelCurves = _uidoc.Selection.GetElementIds()
                .Select(_uidoc.Document.GetElement)
                .Where(filter.AllowElement)
                .OfType<ModelCurve>();

            return modelCurves;
        }
        public ModelCurvesChain SelectModelCurvesChain() {
            var selectionFilter = _selectionFiltersFactory.CreateModelLinesSelectionFilter();

            var document = _uidoc.Document;
            // All changes made while picking, such as highlight overrides, happen inside this
            // group so the rollback in finally can undo them together.
            using(var transactionGroup = _transactionFactory.StartTransactionGroup(document, "Select model curves chain")) {
                try {
                    var reference = _uidoc.Selection.PickObject(ObjectType.Element, selectionFilter, "Select model line");

                    // Any element in the chain that is not a ModelCurve makes Cast throw
                    // InvalidCastException, which neither catch block handles.
                    var chainedIds = _chainElementsCollector.FindChainedElements(document.GetElement(reference))
                                            .Select(document.GetElement)
                                            .Cast<ModelCurve>()
                                            .ToList();

                    return new ModelCurvesChain(chainedIds, reference);
                }
                catch(OperationCanceledException) {
                    // A cancelled pick yields an empty chain with a null reference rather than an
                    // exception.
                    return new ModelCurvesChain(Enumerable.Empty<ModelCurve>(), null);
                }
                catch(InternalException) {
                    return new ModelCurvesChain(Enumerable.Empty<ModelCurve>(), null);
                }
                finally {
                    // Rolling back the group restores the original overrides in the model, so the
                    // saved entries would be stale and are cleared right after.
                    transactionGroup.RollBack();
                    _previousGraphicOverridesSettings.Clear();
                }
            }
        }
        public Reference PromptIsogypsumOrIsogypsumText() {
            var selectionFilter = _selectionFiltersFactory.CreateIsogypsumOrIsogypsumTextSelectionFilter();
            try {
                var reference = _uidoc.Selection.PickObject(ObjectType.Element, selectionFilter, "Select model line");
                return reference;
            }
            catch(OperationCanceledException) {
                // Cancelling returns null; the pick runs outside any transaction, so nothing needs
                // undoing.
                return null;
            }
        }

        private void SetGraphicsOverrideOnSelectedElement(object sender, ElementSelectionEventArgs e) {
            // If the document is already modifiable, the factory opens a sub-transaction instead;
            // warnings are not swallowed here.
            using(var transaction = _transactionFactory.StartTransaction(e.Element.Document, "Change graphic overrides on selected element", false)) {
                SetGraphicsOverrideOnSelectedElement(e.Element, e.IsFilterPassed);
                transaction.Commit();
            }
        }
        private void SetGraphicsOverrideOnSelectedElement(Element element, bool isSelectionPassed) {
            var view = _uidoc.ActiveGraphicalView;
            // Views that refuse graphic overrides are left alone, and the saved dictionary is not
            // touched either.
            if(!view.AreGraphicsOverridesAllowed())
                return;

            // First undoes the previous highlight by putting back each saved override, so only one
            // chain is highlighted at a time.
            foreach(var overrideSetting in _previousGraphicOverridesSettings) {
                view.SetElementOverrides(overrideSetting.Key, overrideSetting.Value);
            }

            _previousGraphicOverridesSettings.Clear();

            // An element that fails the filter only clears the old highlight.
            if(!isSelectionPassed)
                return;

            var ids = _chainElementsCollector.FindChainedElements(element).ToList();

            // A chain of one element, the hovered element alone, is not highlighted.
            if(ids.Count == 1)
                return;

            foreach(var chainedId in ids) {
                // Add throws if the collector returns the same id twice. For a chain of three ids,
                // three old overrides are saved and all three get the highlight.
                _previousGraphicOverridesSettings.Add(chainedId, view.GetElementOverrides(chainedId));
                view.SetElementOverrides(chainedId, _selectedElementOverrideGraphicSettings);
            }
        }
    }
}
