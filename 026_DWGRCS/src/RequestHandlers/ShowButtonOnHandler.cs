using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using DWGR;
using DWGRCS.MVVM.VM;
using System;
using System.Collections.Generic;
using System.Linq;
using Category = Autodesk.Revit.DB.Category;

namespace DWGRCS.RequestHandlers
{
  /// <summary>
  /// Runs on Revit's API thread when its external event is raised, so all model changes here happen
  /// inside Revit transactions.
  /// </summary>
  public class ShowButtonOnHandler : IExternalEventHandler
  {
    private Document _doc;
    private UIDocument _uidoc;

    private List<View> _viewList;

    public ShowButtonOnHandler() { }

    public void Execute(UIApplication uiapp)
    {
      _uidoc = uiapp.ActiveUIDocument;
      _doc = _uidoc.Document;
      // Views are gathered before any transaction so that SetVisibleCategory works on a fixed list
      // of open views.
      _viewList = CollectViews();

      ViewModelManager.SetDocument(_doc);

      try
      {
        using (Transaction transaction = new Transaction(_doc))
        {

          // Called before the outer transaction starts, because it opens and commits its own
          // transaction and only one can be open at a time.
          SetVisibleCategory();

          var failureHandlingOptions = transaction.GetFailureHandlingOptions();
          
          // Turning off forced modal handling lets warnings from drawing the box be resolved
          // without a blocking dialog.
          failureHandlingOptions.SetForcedModalHandling(false);

          transaction.SetFailureHandlingOptions(failureHandlingOptions);

          transaction.Start("Show boundary box");

          // Colours already used by shown blocks are skipped so that each shown block keeps a
          // distinct colour.
          var used = MainViewModel.lstShown.Select(s => s.ShapeColor).Distinct();

          var othercolors = MainViewModel.lstColors.Except(used).ToList();
          var shown = new List<clBlocks>();

          foreach (clBlocks bl in MainViewModel.lstBlocks)
          {
            if (MainViewModel.BlockForSelection.Name == bl.Name)
            {
              // Once every colour in the list is in use, further blocks fall back to plain blue.
              if (othercolors.Count > 0)
              {
                bl.ShapeColor = othercolors.FirstOrDefault();
              }
              else
              {
                bl.ShapeColor = new Color(0, 0, 255);
              }
              // The box is drawn only in the active view, though categories were changed in every
              // collected view.
              bl.DrawBoundingBox(_doc, MainViewModel.RevitVersion, _doc.ActiveView);
              // Recording the block marks its colour as used for the next run; it is recorded
              // only once the boxes are committed.
              shown.Add(bl);
            }
          }

          transaction.Commit();
          MainViewModel.lstShown.AddRange(shown);

        }
      }
      catch (Exception error)
      {
        TaskDialog.Show("Show boundary box", error.Message);
      }
    }


    private void MainSelection()
    {
    }


    /// <summary>
    /// Clears the view template and unhides Generic Model in each collected view that hides it,
    /// then hides the Generic Model elements already present, so that only boxes drawn afterwards
    /// show.
    /// </summary>
    private void SetVisibleCategory()
    {
      using (Transaction transaction = new Transaction(_doc))
      {
        transaction.Start("Set Category");

        _viewList.ForEach(view =>
        {
          bool sv = view.IsInTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate);

          // Views in temporary hide or isolate mode are left as they are.
          if (sv) { return; }

          bool visGen = view.GetCategoryHidden(new ElementId((BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), "OST_GenericModel")));

          // Views where Generic Model is already visible are skipped, so their existing elements
          // are not hidden and their template stays.
          if (visGen == false) { return; }

          // The template is removed before the change, since a template-controlled view would not
          // accept the category change.
          view.ViewTemplateId = ElementId.InvalidElementId;

          view.SetCategoryHidden(new ElementId((BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), "OST_GenericModel")), false);

          view.HideElements(new FilteredElementCollector(_doc, view.Id).OfCategory((BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), "OST_GenericModel")).ToElementIds());


        });

        transaction.Commit();
      }
    }


    /// <summary>
    /// Returns the open views whose category id is -2003399 and whose type is 3D, floor plan or
    /// drafting.
    /// </summary>
    private List<View> CollectViews()
    {
      var viewlist = _uidoc.GetOpenUIViews()
          .Select(uiview => uiview.ViewId)
          .Select(viewId => _doc.GetElement(viewId))
          .Where(element => element != null)
          .Cast<View>()
          .Where(v => v.Category != null && v.Category.Id.IntegerValue == -2003399)
          .Where(v => v.ViewType == ViewType.ThreeD || v.ViewType == ViewType.FloorPlan || v.ViewType == ViewType.DraftingView )
          .ToList();

      return viewlist;
    }

    public string GetName()
    {
      return "External Event Sample";
    }


  }
}
