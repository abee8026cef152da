/*
 * Adds a ribbon button and runs a command for a Revit add-in. OnStartup creates a panel with one
 * push button whose class name points back at this type, so a click runs Execute. Execute first
 * calls CheckLicense, which constructs clCheck and then requires the first ribbon panel for
 * Dictionary.titleEnvironment to be visible and enabled. After that it hands off to the IoC
 * facade. A separate web check sends URL-encoded machine and user identifiers as query parameters
 * to a license endpoint, retries a second address if the first request throws, and maps the reply
 * text to LicenseStatuses.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Media.Imaging;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CheckMulti;
using InsertCivilData.IoC;
using RhinoImport.ExternalCommands;
using RhinoImport.Translation;


namespace RhimoImport.ExternalCommands;

/// <summary>
/// Unknown is also the fallback for any reply that is not recognised.
/// </summary>
public enum LicenseStatuses
{
    Unknown,
    Ok,
    Expired,
    ValidationError
}

/// <summary>
/// In Manual mode Revit opens no transaction for this command, so any model change must start its
/// own.
/// </summary>
[Transaction(TransactionMode.Manual)]
public class RhimoImportCommand : IExternalCommand, IExternalApplication
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        // A false result ends the command before any add-in state is initialised.
        if (!CheckLicense(commandData.Application))
            return Result.Failed;

        try
        {
            Assembly.Load("System.Net");
            IoCContainer.ApplicationFacade.InsertCivilData(commandData.Application);
        }
        catch (Exception ex)
        {
            var taskDialog = new TaskDialog(Dictionary.titleEnvironment);
            taskDialog.MainInstruction = ex.Message;
            taskDialog.MainContent = ex.StackTrace;
            taskDialog.Show();
        }

        // This is returned even after an exception was caught above, so Revit never receives
        // Failed or a message from that path.
        return Result.Succeeded;
    }

    public Result OnShutdown(UIControlledApplication application)
    {
        var result = Result.Succeeded;
        return result;
    }

    public Result OnStartup(UIControlledApplication application)
    {

        // No tab name is given, so the panel is created on Revit's Add-Ins tab.
        RibbonPanel ribbonPanel = application.CreateRibbonPanel("Сivil data");

        // The full class name must match this type so that Revit can find Execute in the executing
        // assembly.
        PushButtonData pushButtonData =
            new PushButtonData("RevitLinesImport", "Сivil data", Assembly.GetExecutingAssembly().Location, "RhimoImport.ExternalCommands.RhimoImportCommand");
        pushButtonData.ToolTip = "d";


        // The pack URI loads the icon from the InsertCivilData assembly's embedded resources.
        pushButtonData.LargeImage = (BitmapImage)new BitmapImage(new Uri("pack://application:,,,/InsertCivilData;component/Resources/CivilData.png"));
        ribbonPanel.AddItem(pushButtonData);
        return Result.Succeeded;
    }

    private LicenseStatuses StrToLicenceSttus(string responce)
    {
        // The reply is matched exactly against four codes, and any other text, including an empty
        // reply, yields Unknown.
        if (responce == "VE355534") return LicenseStatuses.ValidationError;
        if (responce == "EX938849") return LicenseStatuses.Expired;
        if (responce == "UN099847") return LicenseStatuses.Unknown;
        if (responce == "OK948457") return LicenseStatuses.Ok;

        return LicenseStatuses.Unknown;
    }

    private LicenseStatuses CheckLicenseWeb()
    {
        // The status starts as ValidationError, so it is returned when both requests throw.
        LicenseStatuses License = LicenseStatuses.ValidationError;

        bool HaveError;

        string UserHDDValue = System.Net.WebUtility.UrlEncode(UserId.GetHdd().ToString());
        string UserProcValue = System.Net.WebUtility.UrlEncode(UserId.GetProc());
        string UserNameValue = System.Net.WebUtility.UrlEncode(System.Environment.UserName);


        System.Net.WebClient wc = new System.Net.WebClient();

        // UrlEncode returns null for null input, so each value falls back to an empty string
        // before it is added.
        wc.QueryString.Add("UN099847", UserHDDValue is null ? string.Empty : UserHDDValue);
        wc.QueryString.Add("EX938849", UserProcValue is null ? string.Empty : UserProcValue);
        wc.QueryString.Add("OK948457", UserNameValue is null ? string.Empty : UserNameValue);
        wc.QueryString.Add("VE355534", "RevitLinesImport");

        string response = string.Empty;

        HaveError = false;
        try
        {
            // Any exception on the primary endpoint, such as a network failure, sets HaveError and
            // triggers the second attempt.
            response = wc.DownloadString(@"http://203.0.113.10/BeamPlugin/Check.php");
            License = StrToLicenceSttus(response);
        }
        catch (Exception)
        {
            HaveError = true;
        }

        if (HaveError)
            try
            {
                // The fallback request reuses the same WebClient, so it sends the same query
                // string.
                response = wc.DownloadString(@"http://license.example/Check.php");
                License = StrToLicenceSttus(response);
            }
            catch (Exception e)
            {
                if (e is System.Net.WebException)
                {
                    var x = e.Message;
                }
            }

        return License;
    }

    private bool CheckLicense(UIApplication uiApp)
    {
        try
        {
            // Any exception from clCheck's constructor or from the ribbon lookup makes the check
            // return false.
            clCheck _Check = new clCheck(uiApp, Assembly.GetExecutingAssembly().Location);
            return CheckTab(uiApp);
        }
        catch
        {
            return false;
        }
    }

    private bool CheckTab(UIApplication uiApp)
    {

        // The check passes only when at least one panel is found and the first one is both visible
        // and enabled.
        var taskRibbonPanels = uiApp.GetRibbonPanels(Dictionary.titleEnvironment);
        if (!taskRibbonPanels.Any())
        {
            return false;
        }
        var taskRibbonPanel = taskRibbonPanels[0];
        var result = taskRibbonPanel.Visible && taskRibbonPanel.Enabled;
        return result;
    }
}
