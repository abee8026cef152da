/*
 * Revit external command that starts the tree outline workflow through ApplicationFacade, but only
 * from a floor plan view. IsCommandAvailable applies the same view rule to the button, and Execute
 * checks it again, returning Failed with no message in any other view. Any exception raised while
 * starting is caught, shown in a stop dialog with the localized title and text plus the full
 * exception details, and then reported as Failed.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using TreeAreaOutline.MainBL;
using TreeAreaOutline.Settings;
using WinForms = System.Windows.Forms;

namespace TreeAreaOutline
{
  /// <summary>
  /// Manual mode means Revit opens no transaction for this command, so any model change made from
  /// Execute must open its own.
  /// </summary>
  [Transaction(TransactionMode.Manual)]
  public class Command : IExternalCommand, IExternalCommandAvailability
  {
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
      CheckMulti.clCheck myCheck = new CheckMulti.clCheck(commandData.Application, System.Reflection.Assembly.GetExecutingAssembly().Location);
      UIApplication uiapp = commandData.Application;
      UIDocument uiDoc = uiapp.ActiveUIDocument;
      Document doc = uiDoc.Document;

      try
      {
        if (uiDoc.ActiveGraphicalView is ViewPlan && uiDoc.ActiveGraphicalView.ViewType == ViewType.FloorPlan)
        {
          
          ApplicationFacade.Start(uiapp);
          return Result.Succeeded;
        }
        else
          return Result.Failed;
      }
      catch (Exception exc)
      {
        WinForms.MessageBox.Show(LocalizationHelper.Localize("error_MessageBox_Title") +
          System.Environment.NewLine +
          System.Environment.NewLine + 
          LocalizationHelper.Localize("error_MessageBox") + " support@company.example" + exc.ToString(),
          LocalizationHelper.Localize("error_MessageBox_Title"),
          WinForms.MessageBoxButtons.OK, 
          WinForms.MessageBoxIcon.Stop);
        return Result.Failed;
      }
    }
    public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
    {
      try
      {
        // The null-conditional covers having no open document, and any exception also just
        // disables the command.
        View view = applicationData.ActiveUIDocument?.ActiveGraphicalView;
        if (view == null) return false;
        return view is ViewPlan && view.ViewType == ViewType.FloorPlan;
      }
      catch (Exception ex)
      {
        return false;
      }
    }
  }
}
