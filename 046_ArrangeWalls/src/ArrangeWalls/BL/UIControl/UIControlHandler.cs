/*
 * Runs an interactive Revit workflow for arranging walls from an external event handler. The first
 * call to Execute shows the view model's window, and each call then acts on the static
 * ArrangeAction. The two selection modes run pick loops that restart until the action changes or
 * the command stops. The Arrange action checks the chosen host walls, gathers the non-wall picks
 * as targets and passes both to the view model. Picks are kept between calls in
 * _previousElementSelection as pairs of a link instance id and an element id, and Close tears down
 * the static event and the failure subscription.
 */
using ArrangeWalls.Commands;
using ArrangeWalls.Common;
using ArrangeWalls.Common.SelectionFilters;
using ArrangeWalls.UI.ViewModels;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Linq;
using WizardPickObjects.MultiPickObject;
using WizardPickObjects.MultiPickObject.Entities;

namespace ArrangeWalls.BL.UIControl
{
    public class UIControlHandler : IExternalEventHandler
    {
        /// <summary>
        /// Static so the external event can be reached across the add-in; Close disposes it and
        /// sets it to null, so it must be created again before the next use.
        /// </summary>
        public static ExternalEvent Instance;
        private Document _doc;
        private UIDocument _uiDoc;
        private ArrangeWallsViewModel _viewModel;
        private LogicalAndFilter _wallFilter;
        private ArrangeWallsSelectionFilter _currentFilter;
        /// <summary>
        /// Guards the one-time window show in Execute, so later calls only run the selected action.
        /// </summary>
        private bool _isWindowShown = false;
        /// <summary>
        /// Read at each Execute to pick the branch, and read again by the pick loops to decide
        /// whether to start another round.
        /// </summary>
        public static ArrangeWallsAction ArrangeAction;
        /// <summary>
        /// Replaced by a new processor on every pass of either pick loop.
        /// </summary>
        public static PickProcessor PickProcessor;

        private int _version = 2024;
        /// <summary>
        /// Item1 is a RevitLinkInstance id for a linked pick, or InvalidElementId for an element of
        /// the host document; Item2 is the element id inside that document.
        /// </summary>
        private List<(ElementId, ElementId)> _previousElementSelection = new List<(ElementId, ElementId)>();


        public UIControlHandler(Document doc, ArrangeWallsViewModel viewModel)
        {
            // The default 2024 is always overwritten here with the running Revit version, for
            // example "2023" becomes 2023 and so skips the rule below only when below 2022.
            _version = int.Parse(doc.Application.VersionNumber);
            _doc = doc;
            _uiDoc = new UIDocument(doc);
            _viewModel = viewModel;
            // Both operands are Wall class filters, so this combined filter passes Wall elements
            // only.
            _wallFilter = new LogicalAndFilter(new ElementClassFilter(typeof(Wall)), new ElementClassFilter(typeof(Wall)));

            var isRevit2022OrGreater = _version >= 2022;
            if (isRevit2022OrGreater)
            {
                // On 2022 and later, walls must also have the built-in parameter with this numeric
                // id equal to the integer 1; if building the rule throws, the Wall-only filter
                // stays.
                try
                {
                    var curveRule = new FilterIntegerRule(new ParameterValueProvider(new ElementId((BuiltInParameter)(-1019100))), new FilterNumericEquals(), 1);
                    var param_filter = new ElementParameterFilter(curveRule);
                    _wallFilter = new LogicalAndFilter(_wallFilter, param_filter);
                }
                catch
                {
                }
            }

            // Seeds the selection from what is selected in Revit when the handler is built: only
            // valid host walls are kept, each paired with InvalidElementId, so two walls and one
            // door give two pairs.
            _previousElementSelection = _uiDoc.Selection.GetElementIds().Select(id => _doc.GetElement(id)).OfType<Wall>().Where(a=>a.IsValidElement()).Select(wall => (ElementId.InvalidElementId, wall.Id)).ToList();
        }

        string IExternalEventHandler.GetName() => "Windows control handler";

        void IExternalEventHandler.Execute(UIApplication app)
        {
            if (!_isWindowShown)
            {
                try
                {
                    _viewModel?.SetMode();
                    _viewModel?.Window?.Show();
                }
                catch (Exception ex)
                {
                }
                // Set even when showing the window threw, so the show is not tried again.
                _isWindowShown = true;
            }

            try
            {
                switch (ArrangeAction)
                {
                    case ArrangeWallsAction.ManualSelection:
                        {
                            SelectElements();
                            break;
                        }
                    case ArrangeWallsAction.AutoSelection:
                        {
                            // Clears earlier targets and reports zero target elements before the
                            // auto pick loop starts.
                            _viewModel.TargetElements = new List<(ElementId, ElementId)>();
                            SelectionRevitLinks(0);
                            SelectWalls();
                            break;
                        }
                    case ArrangeWallsAction.Arrange:
                        {
                            try
                            {
                                // Deferred LINQ query of host walls; it is enumerated again by
                                // Any, both checks and Arrange, each time resolving the ids
                                // against _doc.
                                var selectedWalls = _previousElementSelection.Where(HasWall).Select(ToWall);
                                if (!selectedWalls.Any())
                                    return;

                                // CheckRailings runs only if CheckWalls returned true; a No in
                                // either dialog closes the window and the handler without
                                // arranging.
                                if (!CheckWalls(selectedWalls) || !CheckRailings(selectedWalls))
                                {
                                    try
                                    {
                                        _viewModel?.Window?.Close();
                                    }
                                    catch
                                    {
                                    }
                                    Close();
                                    return;
                                }

                                _viewModel.TargetElements = new List<(ElementId, ElementId)>();
                                // Every pair whose element is not a Wall becomes a target, whether
                                // it resolves in the host document or, through its link instance,
                                // in the linked document.
                                foreach (var element in _previousElementSelection)
                                {
                                    if (element.Item1.Equals(ElementId.InvalidElementId))
                                    {
                                        var targetElement = _doc.GetElement(element.Item2);
                                        if (!(targetElement is Wall))
                                            _viewModel.TargetElements.Add(element);
                                        continue;
                                    }

                                    // A non-invalid Item1 was stored from a RevitLinkInstance
                                    // reference, so Item2 is looked up in that link's document.
                                    var link = _doc.GetElement(element.Item1) as RevitLinkInstance;
                                    var wallDoc = link.GetLinkDocument();
                                    var where = wallDoc.GetElement(element.Item2);
                                    if (!(where is Wall))
                                        _viewModel.TargetElements.Add(element);
                                }

                                _viewModel?.Arrange(selectedWalls);
                            }
                            catch (Exception ex)
                            {
                            }
                            finally
                            {
                                // Runs after arranging or after an exception in this branch, so
                                // each Arrange action ends the handler.
                                Close();
                            }
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                // Any exception outside the Arrange branch, including from the pick loops, also
                // closes the handler.
                Close();
            }
        }

        /// <summary>
        /// Auto mode: picks host walls only, since UseLinks is false and the filter is the wall
        /// filter.
        /// </summary>
        private void SelectWalls()
        {
            // Drops linked entries and non-wall targets carried over from manual mode, keeping
            // host walls to pre-highlight.
            _previousElementSelection = _previousElementSelection.Where(IsNeededWall).ToList();

            _currentFilter = new ArrangeWallsSelectionFilter(_wallFilter);

            var options = new PickProcessorOptions()
            {
                ObjectType = ObjectType.PointOnElement,
                CloseAfterPickObjectSelection = PickProcessorOptions.ActionAfterSelection.StayActive,
                CloseAfterRectangleSelection = PickProcessorOptions.ActionAfterSelection.StayActive,
                PickObjectSelectionFilter = _currentFilter,
                RectangleSelectionFilter = _currentFilter,
                PromptPickObject = LocalizationHelper.Translate(MessageResources.SelectWalls),
                PromptPickRectangle = LocalizationHelper.Translate(MessageResources.SelectWalls),
                UsePickObjectToRectangleSwitch = true,

                IteratingOverElementsByTab = true,
                UseLinks = false,
                SelectElementsInGroups = false,
            };

            // Each pass runs one pick session; the loop starts another only while ArrangeAction is
            // still AutoSelection and the command is running.
            while (true)
            {
                PickProcessor = new PickProcessor(_doc, options, SelectionMode.Add);
                // Wires the event overload that turns each selection change into the wall and
                // target counts shown by the view model.
                PickProcessor.SelectionChanged += SelectWalls;

                var references = new List<Reference>();
                // Подсвечиваем то, что было изначально
                foreach (var target in _previousElementSelection)
                {
                    var reference = _doc.GetElement(target.Item2);
                    if (reference?.IsValidObject == true)
                        references.Add(new Reference(reference));
                }
                // определяет какие элементы были заданны и выделяет их
                PickProcessor?.Start(references);

                // The processor's final selection replaces the stored pairs below: host references
                // give (InvalidElementId, ElementId) and linked references give (link id,
                // LinkedElementId); linked references whose link instance is not valid are
                // dropped.
                references = PickProcessor?.GetSelectedElements();

                _previousElementSelection = new List<(ElementId, ElementId)>();
                foreach (var reference in references)
                {
                    if (reference.LinkedElementId.Equals(ElementId.InvalidElementId))
                        _previousElementSelection.Add((ElementId.InvalidElementId, reference.ElementId));
                    else if (_doc.GetElement(reference) is RevitLinkInstance link && link?.IsValidObject == true)
                        _previousElementSelection.Add((link.Id, reference.LinkedElementId));
                }
                if (!ArrangeAction.Equals(ArrangeWallsAction.AutoSelection) || !ArrangeWallsCommand.IsStarted)
                    break;
            }
        }

        /// <summary>
        /// Manual mode: like auto mode, but the filter also admits whatever the view model's manual
        /// filter passes, and links are searchable.
        /// </summary>
        private void SelectElements()
        {
            // Same host-wall test as HasWall, so earlier targets and linked picks are not
            // pre-highlighted here.
            _previousElementSelection = _previousElementSelection.Where(NotPredefinedElement).ToList();

            _currentFilter = new ArrangeWallsSelectionFilter(new LogicalOrFilter(_wallFilter, _viewModel?.GetManualModeSelectionFilter()));

            // IsOkElement is the extra check, so walls inside links are refused while other linked
            // elements can be picked.
            var options = new PickProcessorOptions()
            {
                ObjectType = ObjectType.PointOnElement,
                CloseAfterPickObjectSelection = PickProcessorOptions.ActionAfterSelection.StayActive,
                CloseAfterRectangleSelection = PickProcessorOptions.ActionAfterSelection.StayActive,
                PickObjectSelectionFilter = _currentFilter,
                RectangleSelectionFilter = _currentFilter,
                PromptPickObject = LocalizationHelper.Translate(MessageResources.SelectWalls),
                PromptPickRectangle = LocalizationHelper.Translate(MessageResources.SelectWalls),
                UsePickObjectToRectangleSwitch = true,

                IteratingOverElementsByTab = true,
                UseLinks = true,
                SelectElementsInGroups = false,
                AdditionalElementCheck = IsOkElement,
            };

            while (true)
            {
                PickProcessor = new PickProcessor(_doc, options, SelectionMode.Add);
                PickProcessor.SelectionChanged += SelectWalls;

                var references = new List<Reference>();
                // Подсвечиваем то, что было изначально
                foreach (var target in _previousElementSelection)
                {
                    var reference = _doc.GetElement(target.Item2);
                    if (reference?.IsValidObject == true)
                        references.Add(new Reference(reference));
                }
                // определяет какие элементы были заданны и выделяет их
                PickProcessor?.Start(references);

                references = PickProcessor?.GetSelectedElements();

                _previousElementSelection = new List<(ElementId, ElementId)>();
                foreach (var reference in references)
                {
                    if (reference.LinkedElementId.Equals(ElementId.InvalidElementId))
                        _previousElementSelection.Add((ElementId.InvalidElementId, reference.ElementId));
                    else if (_doc.GetElement(reference) is RevitLinkInstance link && link?.IsValidObject == true)
                            _previousElementSelection.Add((link.Id, reference.LinkedElementId));
                }
                // Loop exit mirrors auto mode but keys on ManualSelection.
                if (!ArrangeAction.Equals(ArrangeWallsAction.ManualSelection) || !ArrangeWallsCommand.IsStarted)
                    break;
            }
        }

        /// <summary>
        /// Returns false only for a Wall reached through a valid link: a host wall gives true, a
        /// linked wall false, a linked non-wall true.
        /// </summary>
        private bool IsOkElement(RevitLinkInstance link, Element element)
        {
            if (link?.IsValidObject == true && element is Wall)
                return false;
            return true;
        }

        /// <summary>
        /// Resolves each changed reference in the host or linked document, then splits the result:
        /// three host walls and two linked non-walls set CountSelectedWalls to 3 and
        /// CountSelectedTargetElements to 2; host non-walls count as targets too.
        /// </summary>
        private void SelectWalls(object s, SelectionChangedEventArgs a)
        {
            var arrangedWalls = new List<Element>();
            foreach (var reference in a.References)
            {
                // Host references are kept only when the element is still valid.
                if (reference.LinkedElementId.Equals(ElementId.InvalidElementId)) // это не связь
                {
                    var wall = _doc?.GetElement(reference);
                    if (wall?.IsValidObject == true)
                        arrangedWalls.Add(wall);
                }
                else if (_doc?.GetElement(reference) is RevitLinkInstance link && link?.IsValidObject == true)
                {
                    // Linked references are resolved with LinkedElementId inside the link's own
                    // document.
                    var linkedDocument = link.GetLinkDocument();
                    var element = linkedDocument.GetElement(reference.LinkedElementId);
                    arrangedWalls.Add(element);
                }
            }
            SelectWalls(arrangedWalls.Count(el => el is Wall));
            SelectionRevitLinks(arrangedWalls.Count(el => !(el is Wall)));
        }

        /// <summary>
        /// Both count setters do nothing when there is no view model.
        /// </summary>
        private void SelectWalls(int count)
        {
            if (_viewModel != null)
                _viewModel.CountSelectedWalls = count;
        }

        private void SelectionRevitLinks(int count)
        {
            if (_viewModel != null)
                _viewModel.CountSelectedTargetElements = count;
        }

        /// <summary>
        /// Arrange calls this only after its Any check, so First has an element; the collector
        /// scans every Opening in that wall's document, not just openings in the given walls.
        /// </summary>
        private bool CheckWalls(IEnumerable<Wall> walls)
        {
            var anyOpenings = new FilteredElementCollector(walls.First().Document)
                              .OfClass(typeof(Opening))
                              .Cast<Opening>().Where(w => w.IsValidElement());
            // With no openings the check passes without asking; otherwise the user's Yes continues
            // and No cancels.
            var result = anyOpenings.Any();

            if (!result)
                return true;

            var dialog = new TaskDialog(LocalizationHelper.Translate(StringPool.Get2(-430928127)))
            {
                MainInstruction = LocalizationHelper.Translate(StringPool.Get2(-430928105)),
                CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No,
                DefaultButton = TaskDialogResult.Yes,
                MainIcon = TaskDialogIcon.TaskDialogIconInformation
            };
            return dialog.Show().Equals(TaskDialogResult.Yes);
        }

        /// <summary>
        /// Railings marked with an entity of RailingPasteWorker's schema are left out; any other
        /// railing in the document triggers the yes or no question.
        /// </summary>
        private bool CheckRailings(IEnumerable<Wall> walls)
        {
            var allowedRailings = new FilteredElementCollector(walls.First().Document)
                             .OfClass(typeof(Railing))
                             .Cast<Railing>().Where(w => w.IsValidElement());
            if (allowedRailings.Any())
            {
                List<Railing> others;
                var mark = new Guid(RailingPasteWorker.SchemaGuid);
                var schema = Schema.Lookup(mark);
                // If the schema is not registered, no railing can carry it, so every railing is
                // counted.
                if (schema != null)
                {
                    others = new List<Railing>();
                    foreach (var railing in allowedRailings)
                    {
                        var entity = railing.GetEntity(schema);
                        // A railing counts as unmarked when it has no valid entity or the entity's
                        // schema GUID differs.
                        if (entity?.IsValidObject != true || !entity.SchemaGUID.Equals(mark))
                        {
                            others.Add(railing);
                        }
                    }
                }
                else
                {
                    others = allowedRailings.ToList();
                }
                if (CollectionHelper.HasAny(others))
                {
                    var dialog = new TaskDialog(LocalizationHelper.Translate(StringPool.Get2(-430928127)))
                    {
                        MainInstruction = LocalizationHelper.Translate(StringPool.Get2(-430928070)),
                        CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No,
                        DefaultButton = TaskDialogResult.Yes,
                        MainIcon = TaskDialogIcon.TaskDialogIconInformation
                    };
                    return dialog.Show().Equals(TaskDialogResult.Yes);
                }
            }
            return true;
        }

        /// <summary>
        /// Can run more than once: the event is disposed only if still present, and the failure
        /// handler is detached only while the application object is valid.
        /// </summary>
        public void Close()
        {
            Instance?.Dispose();
            Instance = null;
            if (_doc?.Application?.IsValidObject == true)
            {
                _doc.Application.FailuresProcessing -= WallFailureHandler.OnFailuresProcessing;
            }
        }

        /// <summary>
        /// Same test as HasWall and NotPredefinedElement: a host-document pair whose element is a
        /// Wall.
        /// </summary>
        bool IsNeededWall((ElementId, ElementId) value)
        {
            return value.Item1.Equals(ElementId.InvalidElementId) && _doc.GetElement(value.Item2) is Wall;
        }

        /// <summary>
        /// Gives null for non-walls; Arrange only applies it after HasWall, so its results are
        /// walls.
        /// </summary>
        Wall ToWall((ElementId, ElementId) value)
        {
            return _doc.GetElement(value.Item2) as Wall;
        }

        bool HasWall((ElementId, ElementId) value)
        {
            return value.Item1.Equals(ElementId.InvalidElementId) && _doc.GetElement(value.Item2) is Wall;
        }

        bool NotPredefinedElement((ElementId, ElementId) value)
        {
            return value.Item1.Equals(ElementId.InvalidElementId) && _doc.GetElement(value.Item2) is Wall;
        }
    }
}
