/*
 * Opens the options window modally and returns the chosen options, or null when the window was not
 * confirmed. Show stores the application, UI document and document in static fields that
 * SetWindowPosition reads afterwards. It also initialises UnitConverter for the document and seeds
 * the view model with options already stored in that document, so unit text and defaults match the
 * active project.
 */
using System.Windows;
using System.Windows.Interop;
using static NordeZa.InterfaceTools.WindowTools;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PasteRailing.Common.Colors;
using PasteRailing.Common.UnitConverterNS;
using PasteRailing.InterfaceWindow.Converters;
using PasteRailing.InterfaceWindow.View;
using PasteRailing.InterfaceWindow.VM;
using PasteRailing.MainLogic;
using PasteRailing.Storages;
using Application = Autodesk.Revit.UI.UIApplication;

namespace PasteRailing.InterfaceWindow;

public class InterfaceWindowClass
{
    #region Static Fields and Constants

    private static Document doc;
    private static UIDocument uidoc;
    private static Application uiapp;

    #endregion

    public static WallRailingOptions Show(Application uiapp)
    {
        InterfaceWindowClass.uiapp = uiapp;
        uidoc = uiapp.ActiveUIDocument;
        doc = uidoc.Document;

        UnitConverter.Initialise(doc);

        WallRailingOptions options = OptionsStorageV2.Get(doc);
        ViewModel viewModel = new(doc, options);
        RailingWindow view = new() { DataContext = viewModel };

        SetWindowPosition(view);

        WindowInteropHelper helper = new(view);
        view.ShowDialog();

        // Options are returned only when the view model was confirmed; closing the window any
        // other way gives null.
        WallRailingOptions res = viewModel.IsOk ? viewModel.Options : null;

        return res;
    }

    private static void SetWindowPosition(Window window)
    {
        System.Drawing.Point revitWindowLocation = WindowProvider.GetLocationPoint(uiapp);

        // Manual placement is required, because otherwise WPF ignores Left and Top.
        window.WindowStartupLocation = WindowStartupLocation.Manual;

        window.Left = revitWindowLocation.X;
        window.Top = revitWindowLocation.Y;
    }
}
