/*
 * Runs a Revit command that reads two values from a dialog and hands them to
 * WallLevelTools.ShiftWallsFromInput inside one manual transaction. Warnings raised during the
 * transaction go to a WarningSuppressor. The transaction is committed on every path. The result is
 * Succeeded only when the dialog returns OK and the shift routine returns true.
 */
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Microsoft.VisualBasic.CompilerServices;

namespace Prj_StrechWall
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class Cls_StrechWall : IExternalCommand
    {
        public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
        {
            return Run(revit);
        }

        private static Result Run(ExternalCommandData commandData)
        {
            // Runs before the document is read or the transaction opens.
            LicenseManager.EnvLicenseManagerProvider.GetInstance().Menu(commandData.Application, Assembly.GetExecutingAssembly().Location);

            Document document = commandData.Application.ActiveUIDocument.Document;
            UIDocument uiDocument = commandData.Application.ActiveUIDocument;
            Result result;

            Transaction transaction = new Transaction(document);
            FailureHandlingOptions failureOptions = transaction.GetFailureHandlingOptions();
            // The preprocessor is attached before Start, so it covers failures raised anywhere in
            // this transaction.
            failureOptions.SetFailuresPreprocessor(new WarningSuppressor());
            transaction.SetFailureHandlingOptions(failureOptions);
            transaction.Start(TranslatorHolder.GetTranslator().Translate(StringResolver.bu(1845480503)));

            ValueInputForm form = new ValueInputForm(document, string.Empty, string.Empty);
            // WinForms ignores Location unless StartPosition is Manual.
            form.StartPosition = FormStartPosition.Manual;
            form.Location = WindowLocationProviderNS.WindowLocationProvider.GetLocationPoint(commandData.Application);

            if (form.ShowDialog() == DialogResult.OK)
            {
                // Value two is passed first, matching ShiftWallsFromInput's parameter order.
                string valueTwo = Conversions.ToString(form.GetValueTwoText());
                string valueOne = Conversions.ToString(form.GetValueOneText());
                if (WallLevelTools.ShiftWallsFromInput(commandData.Application, document, uiDocument, valueTwo, valueOne))
                {
                    transaction.Commit();
                    new CheckMulti.clCheck(commandData.Application, Assembly.GetExecutingAssembly().Location);
                    result = Result.Succeeded;
                }
                else
                {
                    // Committing even when the routine returns false keeps any changes it made
                    // before failing.
                    transaction.Commit();
                    // The cancelled paths give clCheck the assembly path with a resolved suffix,
                    // while the success path gives the plain path.
                    new CheckMulti.clCheck(commandData.Application, Assembly.GetExecutingAssembly().Location + StringResolver.bu(1845480466));
                    result = Result.Cancelled;
                }
            }
            else
            {
                transaction.Commit();
                new CheckMulti.clCheck(commandData.Application, Assembly.GetExecutingAssembly().Location + StringResolver.bu(1845480466));
                result = Result.Cancelled;
            }

            return result;
        }
    }
}
