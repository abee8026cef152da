/*
 * A Revit external command that asks the user for a line style and then passes the active view and
 * that style's id to CreatePropertyLines on the container's facade. The license manager's Menu
 * call comes first, and its Cancel call is made when no style is resolved.
 * ShowLineStyleSettingForm preselects the style stored in the document and maps the picked name
 * back to a GraphicsStyle id. IsCommandAvailable limits the command to section and elevation views
 * whose up direction is vertical.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitSectionPropertyLines.Entities;
using RevitSectionPropertyLines.Entities.Storage.LineStyleStorageNS;
using RevitSectionPropertyLines.IoC;
using System;
using System.Linq;

namespace RevitSectionPropertyLines.Commands
{
  /// <summary>
  /// Manual mode means Revit opens no transaction for this command, so any model change made by the
  /// facade has to open its own.
  /// </summary>
  [Transaction(TransactionMode.Manual)]
  public class CreateSectionPropertyLinesCommand : IExternalCommand, IExternalCommandAvailability
  {
    #region Implementation of IExternalCommand

    public Result Execute(ExternalCommandData commandData, ref string message
      , ElementSet elements)
    {
      LicenseManager.EnvLicenseManagerProvider.GetInstance()
        .Menu(commandData.Application, System.Reflection.Assembly.GetExecutingAssembly().Location);

      UIApplication uiApplication = commandData.Application;
      UIDocument uiDocument = uiApplication.ActiveUIDocument;
      ElementId lineStyleId = ShowLineStyleSettingForm(uiDocument.Document);

      // InvalidElementId means either the dialog was not confirmed or the picked name matched no
      // GraphicsStyle, and nothing is created in either case.
      if (lineStyleId.Equals(ElementId.InvalidElementId))
      {
        LicenseManager.EnvLicenseManagerProvider.GetInstance()
          .Cancel(uiApplication, System.Reflection.Assembly.GetExecutingAssembly().Location);

        return Result.Cancelled;
      }

      ViewSectionPropertyLinesCreationOptions options
        = new ViewSectionPropertyLinesCreationOptions(uiApplication
          , uiDocument.ActiveGraphicalView, lineStyleId);

      IoCContainer.ApplicationFacade.CreatePropertyLines(options);
      return Result.Succeeded;
    }

    private ElementId ShowLineStyleSettingForm(Document doc)
    {
      ElementId lineStyleId = LineStyleStorage.GetFromDoc(doc);
      string currentLineStyle = GetLineStyleName(doc, lineStyleId);
      prjSettings.frmLineStyle frm = new prjSettings.frmLineStyle(doc, currentLineStyle);
      if (!frm.ShowDialog().Equals(System.Windows.Forms.DialogResult.OK)) return ElementId.InvalidElementId;
      string lineStyleName = frm.strLineStyleValue;
      // The form returns only a name, so the first GraphicsStyle whose name matches exactly is
      // used, and no match gives InvalidElementId.
      return new FilteredElementCollector(doc)
        .OfClass(typeof(GraphicsStyle))
        .FirstOrDefault(f => lineStyleName.Equals(f.Name))?.Id ?? ElementId.InvalidElementId;
    }

    private string GetLineStyleName(Document doc, ElementId lineStyleId)
    {
      // An unset stored style and an id that no longer resolves both give an empty initial name
      // for the form.
      return lineStyleId.Equals(ElementId.InvalidElementId)
        ? string.Empty
        : doc.GetElement(lineStyleId)?.Name ?? string.Empty;
    }

    #endregion

    #region Implementation of IExternalCommandAvailability

    public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
    {
      UIDocument uiDocument = applicationData.ActiveUIDocument;
      // Without an open document there is no active view to test, so the command is unavailable.
      if (uiDocument is null) return false;

      View view = uiDocument.ActiveGraphicalView;
      // Up crossed with Z is zero only when up is parallel to Z, so up (0,0,1) passes and a tilted
      // up such as (0,0.7,0.7) does not.
      return (view.ViewType == ViewType.Section || view.ViewType == ViewType.Elevation)
             && view.UpDirection.CrossProduct(XYZ.BasisZ).IsAlmostEqualTo(XYZ.Zero);
    }

    #endregion
  }
}
