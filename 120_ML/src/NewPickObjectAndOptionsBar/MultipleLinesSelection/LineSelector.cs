/*
 * Runs an interactive loop that lets the user pick model lines, driven by the PostAction value in
 * the shared LineSelectionState. Start caches the document handles, registers hooks and
 * initialises the managers, then PerformIterations dispatches on PostAction again and again. Each
 * non-final action runs in its own transaction and sets PostAction back to
 * StartPickObjectSelection; the pick step sets FinishWithSucceed or FinishWithAbort, which stops
 * the loop, unless PostAction was switched to another action while the pick was pending. Errors
 * from the loop appear in a task dialog, and GetResult afterwards reads the highlighted model
 * curves and last picked reference from SelectionManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ML.NewPickObjectAndOptionsBar.Handlers;
using ML.NewPickObjectAndOptionsBar.SelectionFilters;
using ML.NewPickObjectAndOptionsBar.Common;
using NeedToDrawLine = ML.NewPickObjectAndOptionsBar.Handlers.NeedToDrawLine;

namespace ML.NewPickObjectAndOptionsBar.MultipleLinesSelection
{
    public class LineSelector
    {
        public LineSelector(HookOrganiser hookOrganiser, SelectionManager selectionManager, PreselectionSetManager preselectionSetManager, ClickSimulator clickSimulator)
        {
            _hookOrganiser = hookOrganiser;
            _selectionManager = selectionManager;
            _preselectionSetManager = preselectionSetManager;
            _clickSimulator = clickSimulator;
            // The state object is taken from ApplicationSettings once, here, so this selector
            // shares it with all code reading ApplicationSettings.LineSelectionState; replacing
            // that instance later would leave _state pointing at the old one.
            _state = ApplicationSettings.LineSelectionState;
            _pointForDrawing = null;
        }

        public void Start(UIApplication uiApplication, bool isSetElevation)
        {
            // Init must run before the loop because every step uses the document, selection and UI
            // handles it caches.
            Init(uiApplication);
            try
            {
                // Any exception from the loop is reported as a dialog with its message and stack
                // trace instead of propagating, and the finally block unregisters the hooks and
                // stops the multi-clicker on both paths.
                PerformIterations();
            }
            catch (Exception exception)
            {
                TaskDialog taskDialog = new TaskDialog("Error!")
                {
                    MainInstruction = exception.Message,
                    MainContent = exception.StackTrace
                };
                taskDialog.Show();
            }
            finally
            {
                Complete();
                _clickSimulator.StopMultiClicker();
            }
        }

        private void Complete()
        {
            _hookOrganiser.Unregister();
        }

        private void PerformIterations()
        {
            // Only FinishWithAbort and FinishWithSucceed make DoPostActionStuff return true; every
            // other branch returns false, so the loop repeats until one of those two is set, then
            // clears all highlighting once before leaving.
            while (true)
            {
                var needToBreak = DoPostActionStuff();
                if (needToBreak)
                {
                    EraseAllHighlighting();
                    break;
                }
            }
        }

        public (IEnumerable<ModelCurve>, Line, Reference) GetResult()
        {
            // Highlighted references are resolved to elements and only ModelCurve ones are kept,
            // so null lookups and other element types drop out at the type check. The Line slot of
            // the tuple is always null.
            var highlightedCurves = _selectionManager.GetHighlighted()
                .Select(GetElement)
                .Where(element => element is ModelCurve)
                .Cast<ModelCurve>()
                .ToList();
            var pickedEdge = _selectionManager.GetLastPickedReference();
            var result = ((IEnumerable<ModelCurve>)highlightedCurves, (Line)null, pickedEdge);
            return result;
        }

        private bool DoPostActionStuff()
        {
            // An unknown PostAction value throws ArgumentOutOfRangeException, which Start catches
            // and shows in the dialog before ending the session.
            switch (_state.PostAction)
            {
                case PostAction.StartPickObjectSelection:
                    return PickObjectSelectionPostAction();
                case PostAction.FinishWithAbort:
                    return true;
                case PostAction.FinishWithSucceed:
                    return true;
                case PostAction.PreHighlightNextSet:
                    return PreHighlightNextSetPostAction();
                case PostAction.CheckCurrent:
                    return CheckCurrentPostAction();
                case PostAction.UnhighlightPreviousSet:
                    return UnhighlightPreviousSetPostAction();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private bool UnhighlightPreviousSetPostAction()
        {
            Transaction transaction = new Transaction(_document);
            try
            {
                transaction.Start("UnhighlightPreviousSetPostActionIteration");
                DoUnhighlightPreviousSetPostActionStuff();
                transaction.Commit();
            }
            finally
            {
                transaction.Dispose();
            }

            return false;
        }

        private void DoUnhighlightPreviousSetPostActionStuff()
        {
            // The multi-clicker is stopped and its first-entry flag reset before the previous set
            // is unchecked; PostAction then goes back to StartPickObjectSelection so the next
            // iteration opens a new pick.
            _clickSimulator.StopMultiClicker();
            _clickSimulator.ResetFirstEntry();
            _selectionManager.UncheckPreviousSet();
            _state.PostAction = PostAction.StartPickObjectSelection;
            return;
        }

        private bool CheckCurrentPostAction()
        {
            Transaction transaction = new Transaction(_document);
            try
            {
                transaction.Start("CheckCurrentPostActionIteration");
                DoCheckCurrentPostActionStuff();
                transaction.Commit();
            }
            finally
            {
                transaction.Dispose();
            }

            return false;
        }

        private void DoCheckCurrentPostActionStuff()
        {
            _state.PostAction = PostAction.StartPickObjectSelection;
            // The check uses the reference kept from the last accepted ModelCurve pick, which is
            // still null if this selector has not yet accepted one.
            _state.IsReferenceSame = _selectionManager.CheckCurrent(_pickedEdgeReference);
            return;
        }

        private bool PreHighlightNextSetPostAction()
        {
            Transaction transaction = new Transaction(_document);
            try
            {
                transaction.Start("PreHighlightPostActionIteration");
                DoPreHighlightNextSetPostActionStuff();
                transaction.Commit();
            }
            finally
            {
                transaction.Dispose();
            }

            return false;
        }

        private void DoPreHighlightNextSetPostActionStuff()
        {
            // The prehighlight set is built from the last accepted reference; the multi-clicker
            // started here keeps running until UnhighlightPreviousSet or the end of Start stops
            // it.
            _selectionManager.ProcessPrehighlightNextSet(_uiDoc, _pickedEdgeReference);
            _clickSimulator.StartMultiClicker();
            _state.PostAction = PostAction.StartPickObjectSelection;
            return;
        }

        private bool PickObjectSelectionPostAction()
        {
            Transaction transaction = new Transaction(_document);
            try
            {
                transaction.Start("PickObjectPostActionIteration");
                DoPickObjectSelectionPostActionStuff();
                transaction.Commit();
            }
            finally
            {
                transaction.Dispose();
            }

            return false;
        }

        private void DoPickObjectSelectionPostActionStuff()
        {
            try
            {
                // SelectionMode is PickObject only while PickObject waits for the user and returns
                // to Intermediate both on return and in the catch block.
                _state.SelectionMode = SelectionMode.PickObject;
                var edgeSelectionFilter = new ModelLinesSelectionFilter(_uiDoc);
                var pickedEdge = _selection.PickObject(ObjectType.PointOnElement, edgeSelectionFilter);
                // Only a ModelCurve pick replaces the remembered reference and 2D cursor position;
                // a pick on any other element leaves the earlier ones in place.
                if (_document.GetElement(pickedEdge.ElementId) is ModelCurve)
                {
                    _pickedEdgeReference = pickedEdge;
                    _pointForDrawing = CommonRevitUtils.Get2dCursorCoordinate(_uiApplication);
                }

                _state.SelectionMode = SelectionMode.Intermediate;
                // If PostAction now holds one of these three actions, it was changed while
                // PickObject was pending, so the method returns without finishing and the loop
                // dispatches that action next.
                var soundStart = _state.PostAction.Equals(PostAction.PreHighlightNextSet) || _state.PostAction.Equals(PostAction.CheckCurrent) || _state.PostAction.Equals(PostAction.UnhighlightPreviousSet);
                if (soundStart)
                {
                    return;
                }

                // With no remembered reference or cursor point, the picked global point is handed
                // to ApplicationSettings together with a request to draw a line.
                if (_pickedEdgeReference == null || _pointForDrawing == null)
                {
                    ApplicationSettings.PickedPointForDrawing = pickedEdge.GlobalPoint;
                    ApplicationSettings.NeedToDrawLine = NeedToDrawLine.DrawLine;
                }
                else
                {
                    var currentCoordinate = CommonRevitUtils.Get2dCursorCoordinate(_uiApplication);
                    // When the cursor is still where the remembered pick was taken, that reference
                    // is stored as the last picked one and highlighted with the current
                    // HighlightAction. Otherwise a ModelCurve pick, which has just refreshed the
                    // remembered reference, is highlighted the same way, and any other element
                    // leads to a draw-line request at the picked point.
                    var coordinateComparingResult = CommonRevitUtils.EqualCoordinate(currentCoordinate, _pointForDrawing, true);
                    if (coordinateComparingResult)
                    {
                        _selectionManager.SetLastPickedReference(_pickedEdgeReference);
                        _selectionManager.ProcessHighlightingReferences(new List<Reference>() {_pickedEdgeReference}, _state.HighlightAction);
                    }
                    else
                    {
                        var isModelLine = _document.GetElement(pickedEdge.ElementId) is ModelCurve;
                        if (isModelLine)
                        {
                            _selectionManager.SetLastPickedReference(_pickedEdgeReference);
                            _selectionManager.ProcessHighlightingReferences(new List<Reference>() {_pickedEdgeReference}, _state.HighlightAction);
                        }
                        else
                        {
                            ApplicationSettings.PickedPointForDrawing = pickedEdge.GlobalPoint;
                            ApplicationSettings.NeedToDrawLine = NeedToDrawLine.DrawLine;
                        }
                    }
                }

                // PostAction is set through ApplicationSettings rather than _state; both name the
                // same object as long as that setting has not been replaced.
                ApplicationSettings.LineSelectionState.PostAction = PostAction.FinishWithSucceed;
            }
            catch (Exception)
            {
                // PickObject throws when the user cancels. The session aborts only if PostAction
                // is still StartPickObjectSelection, so an action set during the pick survives and
                // runs on the next iteration.
                _state.SelectionMode = SelectionMode.Intermediate;
                if (ApplicationSettings.LineSelectionState.PostAction.Equals(PostAction.StartPickObjectSelection))
                {
                    ApplicationSettings.LineSelectionState.PostAction = PostAction.FinishWithAbort;
                }
            }
        }

        private void EraseAllHighlighting()
        {
            // Every highlighted element is unhighlighted inside one transaction, which runs once
            // when the loop ends.
            Transaction transaction = new Transaction(_document);
            try
            {
                transaction.Start("EraseAllHighlightingIteration");
                var highlighteds = _selectionManager.GetHighlightedElements();
                foreach (var elt in highlighteds)
                {
                    elt.Unhighlight();
                }

                transaction.Commit();
            }
            finally
            {
                transaction.Dispose();
            }
        }

        private void Init(UIApplication uiApplication)
        {
            SetFrequentlyUsedFields(uiApplication);
            RegisterHooks();
            // Hooks are registered before PostAction is reset, and the preselection manager is
            // reinitialised so that each session starts with an empty prehighlight cache.
            _state.PostAction = PostAction.StartPickObjectSelection;
            _state.SelectionMode = SelectionMode.Intermediate;
            _preselectionSetManager.Init();
            _selectionManager.Init();
        }

        private void RegisterHooks()
        {
            _hookOrganiser.Register();
        }

        private void SetFrequentlyUsedFields(UIApplication uiApplication)
        {
            _selection = uiApplication.ActiveUIDocument.Selection;
            _document = uiApplication.ActiveUIDocument.Document;
            _uiDoc = uiApplication.ActiveUIDocument;
            _uiApplication = uiApplication;
        }

        private Element GetElement(Reference reference)
        {
            return _document.GetElement(reference);
        }

        private HookOrganiser _hookOrganiser = null;
        private Selection _selection;
        private Document _document;
        private UIDocument _uiDoc;
        private UIApplication _uiApplication;
        private LineSelectionState _state;
        /// <summary>
        /// The reference and cursor point from the last ModelCurve pick; Init does not clear them,
        /// so they carry over into the next Start on the same selector.
        /// </summary>
        private Reference _pickedEdgeReference;
        private SelectionManager _selectionManager;
        private PreselectionSetManager _preselectionSetManager;
        private ClickSimulator _clickSimulator;
        private UV _pointForDrawing;
    }
} 
