/*
 * Runs the simplify mode of the topography tool as a loop that reads a shared post-action flag
 * from the current state and acts on it. Start caches the active document and selection, resets
 * the flag to None, then repeats. With None it blocks in an empty pick, while Simplify, Undo and
 * Redo each do their work and set the flag back to None. Simplify thins the topography by the view
 * model's percentage, refreshes the interior point count, updates preview creases and collected
 * points in one transaction, then records an undo step. The loop ends when the flag holds any
 * other value.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewModelManagerNS;

namespace UltimateTopographyEditTool.Entities.SimplifyNS
{
   internal class SimplifyProvider : ISimplifyProvider
   {
      public SimplifyProvider(ICurrentState currentState, IViewModelManager viewModelManager,
          ITopoManager topoManager, IUndoRedoManager undoRedoManager, ITopoPointsCollector topoPointsCollector,
          ICreaseManager creaseManager, IFiltersFactory filtersFactory)
      {
         _currentState = currentState;
         _viewModelManager = viewModelManager;
         _creaseManager = creaseManager;
         _undoRedoManager = undoRedoManager;
         _topoManager = topoManager;
         _filtersFactory = filtersFactory;
         _topoPointsCollector = topoPointsCollector;
      }

      public void Start(UIApplication uiApplication)
      {
         Init(uiApplication);

         // Each LaunchLoop call handles one action, so the loop body is empty.
         while (LaunchLoop()) { }
      }

      #region Private Members

      private readonly ICurrentState _currentState;
      private readonly IViewModelManager _viewModelManager;
      private readonly ITopoManager _topoManager;
      private readonly IUndoRedoManager _undoRedoManager;
      private readonly ITopoPointsCollector _topoPointsCollector;
      private readonly ICreaseManager _creaseManager;
      private readonly IFiltersFactory _filtersFactory;
      private UIApplication _uiApp;
      private Selection _selection;
      private Document _doc;

      /// <summary>
      /// Returns false for any action outside the four cases, such as the MouseDown set by
      /// StartFakePicking, which ends Start.
      /// </summary>
      private bool LaunchLoop()
      {
         switch (_currentState.PostAction)
         {
            case PostAction.None:
               StartFakePicking();
               return true;
            case PostAction.Redo:
               Redo();
               return true;
            case PostAction.Undo:
               Undo();
               return true;
            case PostAction.Simplify:
               Simplify();
               return true;
            default:
               return false;
         }
      }

      private void Simplify()
      {
         _topoManager.Simplify(_viewModelManager.SimplifyGetPercentageValue());
         SetInteriorPointsCount();

         // The crease and point updates change the document, so they run inside a transaction, and
         // the undo entry is added only after it commits.
         using (Transaction trans = new(_doc))
         {
            trans.Start("simplify");

            _creaseManager.UpdatePreviewCreases();

            _topoPointsCollector.RebasePoints(_topoManager.GetPointsFromTopoElement());
            trans.Commit();
         }
         _undoRedoManager.AddToUndo();

         _currentState.PostAction = PostAction.None;
      }
      private void SetInteriorPointsCount()
      {
         _viewModelManager.SimplifySetInteriorPointsCount(_topoManager.GetInteriorPointsCount());
      }
      private void Undo()
      {
         _currentState.PostAction = PostAction.None;

         _undoRedoManager.UndoLast();
         SetInteriorPointsCount();
      }
      private void Redo()
      {
         _currentState.PostAction = PostAction.None;

         SetInteriorPointsCount();
         _undoRedoManager.RedoLast();
      }

      /// <summary>
      /// To Prevent the Message: -type element is required-
      /// </summary>
      private void StartFakePicking()
      {
         try
         {
            // The empty filter lets nothing be picked, so this call blocks until the pick is ended
            // with an exception, while other code may change PostAction in the meantime.
            _selection.PickObject(ObjectType.PointOnElement, _filtersFactory.GetEmptySelectionFilter());
         }
         catch
         {
            // If the flag is still None, the pick ended with no queued action, so MouseDown is set
            // and the next loop pass exits; otherwise the queued action runs on the next pass.
            if (_currentState.PostAction.Equals(PostAction.None))
            {
               _currentState.MainMode = MainMode.Simplify;

               _currentState.PostAction = PostAction.MouseDown;
            }
         }
      }

      private void Init(UIApplication uiApp)
      {
         _uiApp = uiApp;
         _selection = uiApp.ActiveUIDocument.Selection;
         _doc = uiApp.ActiveUIDocument.Document;

         // Starting at None makes the first loop pass enter the blocking pick.
         _currentState.PostAction = PostAction.None;
         _viewModelManager.SimplifySetInteriorPointsCount(_topoManager.GetInteriorPointsCount());
      }
      #endregion
   }
}
