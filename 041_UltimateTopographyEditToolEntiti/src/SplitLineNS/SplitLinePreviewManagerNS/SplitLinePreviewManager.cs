/*
 * Runs an interactive split-line picking session in Revit. Start stores the active UI document and
 * selection, then repeats a point-picking pass until a pass reports that the session is finished.
 * Each picked point is moved to the configured elevation and added to a preview held by the
 * end-by-button creator. When picking is interrupted, the shared post action and the number of
 * preview points decide whether to build a curve, trim the points, restart or stop. Afterwards, if
 * preview curves exist and no insert is pending, the user is asked, and the post action may be
 * switched to an insert while the old value is kept for callers.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FinishWithoutInsertMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointsSelectionManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.SplitLineNS.SplitLinePreviewCreatorEndByButtonNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.FormModeSelectionFormNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewModelManagerNS;
using Point = Autodesk.Revit.DB.Point;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.SplitLineNS.SplitLinePreviewManagerNS
{
  internal class SplitLinePreviewManager : ISplitLinePreviewManager
  {
    private readonly IFiltersFactory _filtersFactory;
    private readonly ITopoManager _topoManager;
    private readonly IViewModelManager _viewModelManager;
    private readonly ISplitLinePreviewCreatorEndByButton _splitLinePreviewCreatorEndByButton;
    private readonly ICurrentState _currentState;
    private readonly IFinishWithoutInsertMessage _finishWithoutInsertMessage;
    private readonly ITemporaryPointsSelectionManager _temporaryPointsSelectionManager;
    private Document _doc;

    private Selection _selection;
    private UIDocument _uiDoc;
    /// <summary>
    /// Set only by CheckForInsertPreviewLines when it overrides the post action, and cleared again
    /// by Init at the start of each session.
    /// </summary>
    private bool _isInsertWithSavedPostAction;
    /// <summary>
    /// Holds the post action that was replaced by the forced insert, so callers can restore or act
    /// on it.
    /// </summary>
    private PostAction _savedPostAction;
    private UIApplication _uiApp;

    public SplitLinePreviewManager(
      IFiltersFactory filtersFactory,
      ITopoManager topoManager,
      IViewModelManager viewModelManager,
      ISplitLinePreviewCreatorEndByButton splitLinePreviewCreatorEndByButton,
      ICurrentState currentState,
      IFinishWithoutInsertMessage finishWithoutInsertMessage,
      ITemporaryPointsSelectionManager temporaryPointsSelectionManager
    )
    {
      _filtersFactory = filtersFactory;
      _topoManager = topoManager;
      _viewModelManager = viewModelManager;
      _splitLinePreviewCreatorEndByButton = splitLinePreviewCreatorEndByButton;
      _currentState = currentState;
      _finishWithoutInsertMessage = finishWithoutInsertMessage;
      _temporaryPointsSelectionManager = temporaryPointsSelectionManager;
    }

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

    private void StartLoop()
    {
      // A pass that returns false restarts picking with whatever preview points it kept; only a
      // true result ends the session.
      while (true)
      {
        if (!StartSelection()) continue;
        break;
      }

      CheckForInsertPreviewLines();
    }

    private void CheckForInsertPreviewLines()
    {
      // A post action that already inserts is left unchanged, so nothing is saved or overridden.
      if (new List<PostAction>
      {
        PostAction.InsertInTin, PostAction.InsertAndSaveInNewFile, PostAction.InsertAndSaveInExistedFile,
        PostAction.InsertAndSaveIfcInExistedFile
      }.Contains(IoCContainer.CurrentState.PostAction)) return;
      if (!_splitLinePreviewCreatorEndByButton.GetPreviewCurves().Any()) return;

      // If the message returns false, the post action stays as it is and the flag stays false.
      if (!_finishWithoutInsertMessage.ShowMessage(TopoHighlightedElementType.SplitLine)) return;

      // The current value must be saved before it is overwritten, or SavedPostAction would report
      // the forced insert.
      _savedPostAction = _currentState.PostAction;
      _currentState.PostAction = PostAction.InsertAndSaveInNewFile;
      _isInsertWithSavedPostAction = true;
    }

    private bool StartSelection()
    {
      ISelectionFilter filter = default;
      Reference reference = null;
      XYZ point = null;
      bool result = false;

      try
      {
        var linkDocumentId = _topoManager.GetTopoId();

        // This loop has no normal exit; it ends only when a call throws, such as PickObject when
        // the user cancels the pick, which hands control to the catch block.
        while (true)
        {
           filter = _filtersFactory.GetSplitLineSelectionFilter(_uiDoc, linkDocumentId);
           var splitLineSelectionFilter = (filter as SplitLineSelectionFilter);
           splitLineSelectionFilter.CreateDirectShape();
           
           reference =
            _selection.PickObject(ObjectType.PointOnElement, filter);

           // Resetting after every pick means the catch block sees Nothing unless something
           // changed the post action after the last pick.
           _currentState.PostAction = PostAction.Nothing;

          result = false;

          point = GetPointFromReference(reference);
          _splitLinePreviewCreatorEndByButton.AddPointToPreview(point);


          // Prepares temporary point selection with hooks disabled before the next pick; Finish in
          // the finally block closes it however the pass ends.
          _temporaryPointsSelectionManager.PrepareSelection(_uiApp,
            new TemporaryPointsSelectionSettings
            {
              ActivateHooks = false
            });
        }
      }
      catch
      {
        // Any exception from the pass lands here, and the current post action chooses how the
        // preview is handled.
        PostAction postAction = _currentState.PostAction;
        if (postAction.Equals(PostAction.Nothing))
          switch (_splitLinePreviewCreatorEndByButton.GetPreviewPointsCount())
          {
            // With no points picked, the pass reports done, sets the post action to Back and
            // clears the main mode.
            case 0:
              _currentState.PostAction = PostAction.Back;
              result = true;
              _currentState.MainMode = MainMode.None;
              break;
            // A single point cannot form a curve, so it is discarded and picking restarts from
            // nothing.
            case 1:
              _splitLinePreviewCreatorEndByButton.ClearPreviewPoints();
              result = false;
              break;
            default:
            {
              var splitLineDrawingMode = _viewModelManager.GetSplitLineDrawingMode();
              // In ByLast mode the collected points become a curve; in any other mode all points
              // except the first are dropped, so the next points start again from the first.
              if (splitLineDrawingMode.Equals(SplitLineDrawMode.ByLast))
              {
                _splitLinePreviewCreatorEndByButton.CreateAndAddCurveFromCurrentPreviewPoints();
                result = false;
              }
              else
              {
                _splitLinePreviewCreatorEndByButton.ClearPreviewPointsExceptFirst();
                result = false;
              }

              break;
            }
          }
        else if (postAction.Equals(PostAction.AccumulatePreview))
        {
          _splitLinePreviewCreatorEndByButton.ClearPreviewPointsExceptFirst();
          result = false;
        }
        else
        {
          // Any other post action ends the session at once; the finally block still runs before
          // the return.
          return true;
        }
      }
      finally
      {
        _temporaryPointsSelectionManager.Finish();
      }

      return result;
    }

    private XYZ GetPointFromReference(Reference reference)
    {
      XYZ point = reference.GlobalPoint;

      // A reference without a global point yields null, which the caller still passes to
      // AddPointToPreview.
      if (point == null)
      {
        return null;
      }

      return SetElevation(point);
    }

    private XYZ SetElevation(XYZ point)
    {
      var splitLineOffset = _viewModelManager.GetSplitLineOffset();

      if (splitLineOffset == null)
      {
        return point;
      }

      var splitLineMode = _viewModelManager.GetSplitLineMode();
      // Relative adds the offset to the picked height, and any other mode uses the offset as an
      // absolute height. For example, with Z 10 and offset 2, Relative gives 12 and any other mode
      // gives 2.
      var z = splitLineMode.Equals(ElevationType.Relative) ? splitLineOffset.Value + point.Z : splitLineOffset.Value;

      return new XYZ(point.X, point.Y, z);
    }

    private void Init(UIApplication uiApplication)
    {
      _uiApp = uiApplication;
      _uiDoc = uiApplication.ActiveUIDocument;
      _splitLinePreviewCreatorEndByButton.Init(_uiDoc);
      _doc = uiApplication.ActiveUIDocument.Document;
      _selection = uiApplication.ActiveUIDocument.Selection;
      // Clears the flag left by an earlier session so that callers do not see a stale forced
      // insert.
      _isInsertWithSavedPostAction = false;
    }
  }
}
