/*
 * Runs an interactive Revit pick loop that collects points on the topography into a split-line
 * preview, then decides whether that preview should be inserted. Start captures the active
 * document and selection, then StartSelection is called repeatedly: each successful pick adds an
 * elevation-adjusted point, and each interrupted pick is resolved from the shared PostAction state
 * and the number of preview points. The loop ends only when StartSelection returns true.
 * CheckForInsertPreviewLines may then save the pending PostAction and switch it to Finish, so the
 * caller can insert the drawn lines first.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;
using System.Linq;
using System;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewModelManagerNS;
using UltimateTopographyEditTool.Entities.SplitLineNS.SplitLinePreviewCreatorEndByButtonNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FinishWithoutInsertMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointsSelectionManagerNS;

namespace UltimateTopographyEditTool.Entities.SplitLineNS.SplitLinePreviewManagerNS
{
    using UltimateTopographyEditTool.Common.EnumsNS; // here, not above: other parts hold global types of the same names

    internal class SplitLinePreviewManager(IFiltersFactory filtersFactory, ITopoManager topoManager, IViewModelManager viewModelManager, ISplitLinePreviewCreatorEndByButton splitLinePreviewCreatorEndByButton, ICurrentState currentState, IFinishWithoutInsertMessage finishWithoutInsertMessage, ITemporaryPointsSelectionManager temporaryPointsSelectionManager) : ISplitLinePreviewManager
    {
        private readonly IFiltersFactory _filtersFactory = filtersFactory;
        private readonly ITopoManager _topoManager = topoManager;
        private readonly IViewModelManager _viewModelManager = viewModelManager;
        private readonly ISplitLinePreviewCreatorEndByButton _splitLinePreviewCreatorEndByButton = splitLinePreviewCreatorEndByButton;
        private readonly ICurrentState _currentState = currentState;
        private readonly IFinishWithoutInsertMessage _finishWithoutInsertMessage = finishWithoutInsertMessage;
        private readonly ITemporaryPointsSelectionManager _temporaryPointsSelectionManager = temporaryPointsSelectionManager;
        private Document _doc;
        private Selection _selection;
        private UIDocument _uiDoc;

        /// <summary>
        /// Set only when the user agrees to insert unfinished preview lines; callers read it
        /// together with SavedPostAction to resume the interrupted action.
        /// </summary>
        private bool _isInsertWithSavedPostAction = false;

        private PostAction _savedPostAction;

        private UIApplication _uiApp;

        /// <summary>
        /// Init must run before the loop because StartSelection uses the captured UIApplication,
        /// UIDocument and Selection.
        /// </summary>
        public void Start(UIApplication uiApplication)
        {
            Init(uiApplication);
            StartLoop();
        }

        public IList<Curve> GetPreviewCurves()
        {
            return _splitLinePreviewCreatorEndByButton.GetPreviewCurves();
        }

        public bool IsInsertWithSavedPostAction => _isInsertWithSavedPostAction;
        public PostAction SavedPostAction => _savedPostAction;

        /// <summary>
        /// Each StartSelection call handles one pick: false means keep picking, and true means the
        /// session is over and the insert check follows.
        /// </summary>
        private void StartLoop()
        {
            while (!StartSelection()) ;
            CheckForInsertPreviewLines();
        }

        private void CheckForInsertPreviewLines()
        {
            List<PostAction> posibleActions = new()
            {
                PostAction.Create,
                PostAction.DecandFinish,
                PostAction.DecanCreate,
                PostAction.DecanDecanFinish,
            };
            // An action in this list already leads to creating or finishing, so no prompt is
            // shown.
            if (posibleActions.Contains(IoCContainer.CurrentState.PostAction))
                return;

            if (!_splitLinePreviewCreatorEndByButton.GetPreviewCurves().Any())
                return;

            // A refusal leaves PostAction untouched and sets no flag.
            if (!_finishWithoutInsertMessage.ShowMessage(TopoHighlightedElementType.SplitLineElement))
                return;

            // The requested action is saved before it is overwritten, so the caller can restore it
            // after inserting the curves under Finish.
            _savedPostAction = _currentState.PostAction;
            _currentState.PostAction = PostAction.Finish;
            _isInsertWithSavedPostAction = true;
        }

        private bool StartSelection()
        {
            ElementId topoId;
            ISelectionFilter filter;
            Reference reference;
            XYZ point;
            bool result;
            try
            {
                topoId = _topoManager.GetTopoId();
                // PostAction is reset before every pick. If the pick is interrupted and PostAction
                // is still Finish, the catch block treats it as a plain cancel rather than an
                // action set elsewhere during the pick.
                _currentState.PostAction = PostAction.Finish;
                _temporaryPointsSelectionManager.PrepareSelection(_uiApp, new TemporaryPointsSelectionSettings { ActivateHooks = false });
                filter = _filtersFactory.GetSplitLineSelectionFilter(_uiDoc, topoId);
                (filter as SplitLineSelectionFilter).CreateDirectShape();
                reference = _selection.PickObject(ObjectType.PointOnElement, filter);
                // A reference without a global point yields null, which is passed to the preview
                // as is.
                point = GetPointFromReference(reference);
                _splitLinePreviewCreatorEndByButton.AddPointToPreview(point);
                // A successful pick keeps the loop going.
                result = false;
            }
            catch
            {
                // Any exception from the pick lands here. The outcome depends on PostAction and on
                // how many points have been drawn so far.
                if (_currentState.PostAction.Equals(PostAction.Finish))
                {
                    var count = _splitLinePreviewCreatorEndByButton.GetPreviewPointsCount();

                    // Cancelling with no points ends the session, setting PostAction to Repeat and
                    // clearing MainMode.
                    if (count == 0)
                    {
                        _currentState.PostAction = PostAction.Repeat;
                        _currentState.MainMode = MainMode.None;
                        result = true;
                    }
                    else if (count == 1)
                    {
                        // A lone point can't form a curve, so it is dropped and picking restarts
                        // from scratch.
                        _splitLinePreviewCreatorEndByButton.ClearPreviewPoints();
                        result = false;
                    }
                    else
                    {
                        var viewMode = _viewModelManager.GetSplitLineDrawingMode();
                        // With two or more points, polyline mode turns them into a curve. Other
                        // modes keep only the first point, so the next pick starts again from it.
                        if (viewMode.Equals(SplitLineDrawMode.Polyline))
                        {
                            _splitLinePreviewCreatorEndByButton.CreateAndAddCurveFromCurrentPreviewPoints();
                            result = false;
                        }
                        else
                        {
                            _splitLinePreviewCreatorEndByButton.ClearPreviewPointsExceptFirst();
                            result = false;
                        }
                    }
                }
                else if (_currentState.PostAction.Equals(PostAction.Create))
                {
                    // A Create request keeps the first point and continues the loop; any other
                    // PostAction ends the loop at once.
                    _splitLinePreviewCreatorEndByButton.ClearPreviewPointsExceptFirst();
                    result = false;
                }
                else
                    return true;
            }
            finally
            {
                // Обязательно убиваем хук
                _temporaryPointsSelectionManager.Finish();
            }

            return result;
        }

        private XYZ GetPointFromReference(Reference reference)
        {
            var point = reference.GlobalPoint;
            if (point == null)
            {
                return null;
            }

            return SetElevation(point);
        }

        /// <summary>
        /// With no offset, the picked point keeps its height. RelativeToSurface adds the offset to
        /// the picked Z, so an offset of 1.5 at a picked Z of 10 gives 11.5. Any other mode uses
        /// the offset as an absolute Z, giving 1.5.
        /// </summary>
        private XYZ SetElevation(XYZ point)
        {
            var offset = _viewModelManager.GetSplitLineOffset();
            if (!offset.HasValue)
                return point;

            var Z = _viewModelManager.GetSplitLineMode().Equals(ElevationType.RelativeToSurface) ? offset.Value + point.Z : offset.Value;
            return new XYZ(point.X, point.Y, Z);
        }

        private void Init(UIApplication uiApplication)
        {
            _uiApp = uiApplication;
            _doc = uiApplication.ActiveUIDocument.Document;
            _uiDoc = uiApplication.ActiveUIDocument;
            _selection = uiApplication.ActiveUIDocument.Selection;
            // The flag is reset per session, so a previous session's insert decision doesn't carry
            // over.
            _isInsertWithSavedPostAction = false;
            _splitLinePreviewCreatorEndByButton.Init(_uiDoc);
        }

    }
}
