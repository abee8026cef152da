/*
 * Revit external command that refreshes existing legends. It builds the same kind of
 * LegendCreationOptions as the create command, with different thumbnail values, tags on the right
 * and the same six ids in another order, and passes them to the facade's UpdateLegends.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitLegendGenerator.Entities.Options;
using RevitLegendGenerator.IoC;

namespace RevitLegendGenerator.Commands
{
    /// <summary>
    /// Revit opens no transaction for this command; the updater starts its own for parameter and
    /// tag changes.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class UpdateLegendsCommand : IExternalCommand
    {

        #region Implementation of IExternalCommand

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIDocument uiDoc = commandData.Application.ActiveUIDocument;
            ElementId loomPartElan = new ElementId(2682);

            ThumbnailOptions thumbnailOptions = new ThumbnailOptions(
              UnitUtils.ConvertToInternalUnits(2500, UnitTypeId.Millimeters),
              UnitUtils.ConvertToInternalUnits(1200, UnitTypeId.Millimeters),
              UnitUtils.ConvertToInternalUnits(700, UnitTypeId.Millimeters)
          );

            TagCreationOptions tagCreationOptions = new TagCreationOptions(
                loomPartElan,
                TagPosition.Right,
                UnitUtils.ConvertToInternalUnits(5.0, UnitTypeId.Millimeters),
                true
            );

            var Options = new LegendCreationOptions(
                uiDoc.ActiveGraphicalView,
                thumbnailOptions,
                tagCreationOptions,
                ElementId.InvalidElementId
            );
            Options.AddThumbnail(new ElementId(2694));
            Options.AddThumbnail(new ElementId(2693));
            Options.AddThumbnail(new ElementId(2695));
            Options.AddThumbnail(new ElementId(1983));
            Options.AddThumbnail(new ElementId(1982));
            Options.AddThumbnail(new ElementId(1981));

            var facade = IoCContainer.ApplicationFacade;
            // An exception from the facade is not caught here, so Succeeded is returned only after
            // the update completes.
            facade.UpdateLegends(uiDoc, Options);
            return Result.Succeeded;
        }

        #endregion
    }
}
