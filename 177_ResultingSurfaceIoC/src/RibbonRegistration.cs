/*
 * At startup, adds one push button to a ribbon panel, reusing an existing panel with the wanted
 * name and creating it only if none is found, so no second panel of that name is made. The same
 * resource string serves as both the button's command class name and its availability class name.
 * The large image URI is built around the assembly's file name.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.IO;
using System.Linq;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class RibbonRegistration : IStartupHandler
{
    public RibbonRegistration()
    { }

    public void OnStartup(UIControlledApplication uIControlledApplication)
    {
        var panel = ProvideRibbonPanel(uIControlledApplication);

        var asm = System.Reflection.Assembly.GetExecutingAssembly();
        var dllLocation = asm.Location;
        // Keeps the file name up to its first dot; for example, a path ending in Tool.Addin.dll
        // gives Tool.
        var asmName = Path.GetFileName(dllLocation).Split('.')[0];

        var buttonData1 = new PushButtonData(
            ResourceStrings.bct(81270726),
            ResourceStrings.bct(81270312),
            dllLocation,
            ResourceStrings.bct(81270320))
        {
            AvailabilityClassName = ResourceStrings.bct(81270320),
            ToolTip = ResourceStrings.bct(81270389),
            LargeImage = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(ResourceStrings.bct(81270365) + asmName + ResourceStrings.bct(81270435))),
        };

        panel.AddItem(buttonData1);
    }

    private RibbonPanel ProvideRibbonPanel(UIControlledApplication uIControlledApplication)
    {
        return FindRibbonPanel(uIControlledApplication) ?? CreateRibbonPanel(uIControlledApplication);
    }

    private RibbonPanel FindRibbonPanel(UIControlledApplication application)
    {
        return application.GetRibbonPanels().FirstOrDefault(ribPnl => ribPnl.Name == ResourceStrings.bct(81270777));
    }

    private RibbonPanel CreateRibbonPanel(UIControlledApplication application)
    {
        return application.CreateRibbonPanel(ResourceStrings.bct(81270777));
    }
}
