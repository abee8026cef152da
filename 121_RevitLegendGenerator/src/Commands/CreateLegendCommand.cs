/*
 * Revit external command that builds one legend in the active view. It collects fixed thumbnail
 * sizes, tag settings and six element ids into a LegendCreationOptions and passes them to the
 * application facade from the IoC container, which does the Revit work. All lengths are written in
 * millimetres and converted to Revit internal units before use.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitLegendGenerator.Entities.Options;
using RevitLegendGenerator.IoC;

namespace RevitLegendGenerator.Commands
{
    /// <summary>
    /// Manual mode means Revit opens no transaction for this command, so every model change must
    /// run in a transaction started further down, as the component classes do through their
    /// transaction factory.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CreateLegendCommand : IExternalCommand
    {

        #region Implementation of IExternalCommand

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIDocument uiDoc = commandData.Application.ActiveUIDocument;
            ElementId loomPartElan = new ElementId(2682);


            // ConvertToInternalUnits turns millimetres into feet, so 2000 mm becomes about 6.562.
            ThumbnailOptions thumbnailOptions = new ThumbnailOptions(
                                             UnitUtils.ConvertToInternalUnits(2000, UnitTypeId.Millimeters),
                                             UnitUtils.ConvertToInternalUnits(1000, UnitTypeId.Millimeters),
                                             UnitUtils.ConvertToInternalUnits(1500, UnitTypeId.Millimeters)
                                         );

            TagCreationOptions tagCreationOptions = new TagCreationOptions(
                loomPartElan,
                TagPosition.Bottom,
                UnitUtils.ConvertToInternalUnits(5.0, UnitTypeId.Millimeters),
                true
            );

            var Options = new LegendCreationOptions(
                uiDoc.ActiveGraphicalView,
                thumbnailOptions,
                tagCreationOptions,
                ElementId.InvalidElementId
            );

            Options.AddThumbnail(new ElementId(2695));
            Options.AddThumbnail(new ElementId(2694));
            Options.AddThumbnail(new ElementId(2693));
            Options.AddThumbnail(new ElementId(1982));
            Options.AddThumbnail(new ElementId(1981));
            Options.AddThumbnail(new ElementId(1983));

            var facade = IoCContainer.ApplicationFacade;

            // An exception from the facade is not caught here, so Succeeded is returned only after
            // CreateLegend completes.
            facade.CreateLegend(uiDoc, Options);
            return Result.Succeeded;
        }



        #endregion
    }
}
