/*
 * Adds one push button to a ribbon panel whose name comes from a resource string. If a panel with
 * that name already exists it is reused, so no second panel is created.
 */
using Autodesk.Revit.UI;
using PointCloudAnalyzer.UI.Tools;
using System.Reflection;

using System.Collections.Generic;
using System.Linq;

internal static class RibbonSetup
{
    public static void RegisterRibbonButton(UIControlledApplication a)
    {
        RibbonPanel b = null;
        List<RibbonPanel> c = a.GetRibbonPanels();
        if (c.HasItems())
        {
            b = c.Where(
                    g => g.Name == ResourceStrings.GetString(1498864342))
                .FirstOrDefault();
        }

        if (b == null)
        {
            b = a.CreateRibbonPanel(
                ResourceStrings.GetString(1498864342));
        }

        var d = Assembly.GetExecutingAssembly().Location;

        // The button runs a command class, named by a resource string, from this assembly's file
        // path.
        var e = new PushButtonData(
            ResourceStrings.GetString(1498864173),
            ResourceStrings.GetString(1498864140),
            d, ResourceStrings.GetString(1498864237));
        e.ToolTip = ResourceStrings.GetString(1498864039);
        // Image loading is guarded, so the button is still added when either bitmap can't be
        // converted.
        try
        {
            e.Image =
                CommonConverters.ImageConverterFromResource(ResourceAccessor.GetBitmap());
            e.LargeImage =
                CommonConverters.ImageConverterFromResource(ResourceAccessor.GetSecondaryBitmap());
        }
        catch
        {
        }

        b.AddItem(e);
    }
}
