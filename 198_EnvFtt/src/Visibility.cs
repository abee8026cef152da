/*
 * Shows or hides the "Convert Floors to Topos" ribbon button and its "Coordinate" panel, which are
 * looked up by title through clUIWork. EnvironmentConnectorStatic decides from the document and
 * selection whether the button is needed. On Revit versions before 2021 nothing is changed and
 * false is returned.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using prjEnvironmentConnector;
using System;
using System.Security.Principal;
using Autodesk.Revit.UI.Events;

namespace EnvFtt
{
    public class Visibility
  {

        public static bool ConvertFloorsButtonVisibility(Document doc, Autodesk.Revit.UI.Selection.Selection sel)
        {
      bool retVal = false;
      // VersionNumber is a string such as "2022" and is converted to an integer for the
      // comparison.
      if (Convert.ToInt32(doc.Application.VersionNumber)>=2021)
      {
        Autodesk.Windows.RibbonPanel panel = clUIWork.FindPanel("BIMmanager " + MultiLan.ResourceConfigurator.Title + " 5D", "Coordinate");
        Autodesk.Windows.RibbonItem item = clUIWork.FindRibbonItemOnPanel(panel, "BIM manager "+MultiLan.ResourceConfigurator.Title + " Convert Floors to Topos");
        if (prjEnvironmentConnector.EnvironmentConnectorStatic.NeedFloorToToposolidConverterDoVisible(doc, sel))
        {
          panel.IsVisible = true;
          retVal = true;
          item.IsVisible = true;
          return retVal;
        }
        item.IsVisible = false;
        // The panel stays visible while any other item on it is still visible.
        if (CheckAllButtonsInvisible(panel))
        {
          panel.IsVisible = false;
        }


      }
      return retVal;
    }
    
    /// <summary>
    /// Returns true for a panel with no items.
    /// </summary>
    public static bool CheckAllButtonsInvisible(Autodesk.Windows.RibbonPanel panel)
    {
      foreach (var item in panel.Source.Items)
      {
        if (item.IsVisible)
        {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Hides only the button and leaves the panel's visibility unchanged.
    /// </summary>
    public static void ConvertFloorsButtonSetUnVisibility(object doc)
    {
      Autodesk.Windows.RibbonPanel panel = clUIWork.FindPanel("BIMmanager "+MultiLan.ResourceConfigurator.Title + " 5D", "Coordinate");
      Autodesk.Windows.RibbonItem item = clUIWork.FindRibbonItemOnPanel(panel, "BIM manager " + MultiLan.ResourceConfigurator.Title + " Convert Floors to Topos");
      item.IsVisible = false;
    }

  }

}
