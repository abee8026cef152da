/*
 * External event handler that runs a wall approximation session inside one transaction group.
 * Execute hooks failure processing, then loops on an empty pick whose exception marks each step.
 * The state chosen in the window decides what happens next: rebuild the walls from the original
 * model and keep waiting, discard everything, or rebuild once more and keep the result. The
 * failure hook is removed after the group is closed.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using prjAAWProperties;
using prjAAWProperties.ApproximateWallPath;
using prjAAWProperties.Common.ViewsProcessing;
using prjAAWProperties.Events;
using prjAAWProperties.MVVM.VM;
using System;
using System.Collections.Generic;
using State = prjAAWProperties.Common.State;

internal sealed class WallApproximationHandler : IExtendedExtrenalEventHandler, IExternalEventHandler
{
  public static List<ElementId> PickedElements = new List<ElementId>();

  public string GetName() => "OpenWindow";

  private PostCommand m_PostCommand;
  private Document doc;
  private UIDocument uidoc;

  public void SetPostCommand(PostCommand e)
  {
    m_PostCommand = e;
  }

  public void Execute(UIApplication uiapp)
  {
    if (uiapp?.ActiveUIDocument?.IsValidObject != true)
      return;

    uidoc = uiapp.ActiveUIDocument;
    doc = uidoc.Document;

    if (doc?.Application?.IsValidObject == true)
      doc.Application.FailuresProcessing += FailureHandler.OnFailuresProcessing;

    using (TransactionGroup trGroup = new TransactionGroup(doc))
    {
      trGroup.IsFailureHandlingForcedModal = false;
      trGroup.Start(LanguageLoader.Localize("Букварь длинны стены"));

      try
      {
        // The loop ends only on Cancel, on Finish, or when an exception reaches the outer catch.
        while (true)
        {
          try
          {
            uidoc?.ActivateSupportedView();
            // The pick asks for nothing, so the loop relies on this call throwing, for example
            // when the pick is cancelled, before it reads the state set from the window.
            uidoc.Selection.PickObject(ObjectType.Nothing);
          } 
          catch (Exception ex)
          {
            if (ApplicationState.CurrentState == State.Apply)
            {
              ViewNavigator viewNavigator = null;
              if (uidoc?.IsValidObject == true)
              {
                viewNavigator = new ViewNavigator();
                viewNavigator.Save(uidoc);
              }

              // Rolling back first makes each apply start from the walls as they stood before the
              // session, so results do not pile up; the view state is saved before the rollback
              // and restored after it.
              trGroup.RollBack();                
              viewNavigator?.Restore();
              trGroup.Start();                
              try
              {
                ReCreateWalls();
              }
              catch (Exception)
              {
                // A failed rebuild keeps none of its walls: the group starts again from the walls as
                // they were, and the window stays open for another apply.
                trGroup.RollBack();
                trGroup.Start();
              }
              // Resetting to Unknown stops the next exception from applying again; any state other
              // than the three handled here simply re-enters the pick.
              ApplicationState.CurrentState = State.Unknown;
              continue;
            }
            if (ApplicationState.CurrentState == State.Cancel)
            {
              trGroup.RollBack();
              break;
            }
            if (ApplicationState.CurrentState == State.Finish)
            {
              // If the view model was never initialized, the group is merged as it stands, without
              // a rebuild.
              if (!ApplicationState.IsViewModelInitialized)
              {
                trGroup.Assimilate();
                break;
              }

              ViewNavigator viewNavigator = null;
              if (uidoc?.IsValidObject == true)
              {
                viewNavigator = new ViewNavigator();
                viewNavigator.Save(uidoc);
              }

              trGroup.RollBack();
              viewNavigator?.Restore();
              trGroup.Start();
              // Unlike in apply, a failure here is not caught locally; it reaches the outer catch,
              // which rolls back the whole group.
              ReCreateWalls();
              trGroup.Assimilate();
              break;
            }
          }
        }
      }
      catch (Exception ex)
      {
        trGroup.RollBack();
      }
    }            

    if (doc?.Application?.IsValidObject == true)
      doc.Application.FailuresProcessing -= FailureHandler.OnFailuresProcessing;
  }

  /// <summary>
  /// Runs the approximation over the document with the segment length, spacing, join, rotation and
  /// short-segment values held by ViewModelManager, then rethrows any exception to the handling in
  /// Execute.
  /// </summary>
  private void ReCreateWalls()
  {
    try
    {
      WallApproximator.Approximate(doc, ViewModelManager.SegmentLength
        , ViewModelManager.Spacing, ViewModelManager.IsJoined, ViewModelManager.RotateAngle
        , ViewModelManager.ConnectShortSegments);
    }
    catch (Exception ex)
    {
      throw;
    }      
  }
}
