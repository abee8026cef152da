namespace prjEnvironmentConnector
{
  using System.Collections.Generic;
  using System.Linq;
  using Autodesk.Revit.DB;
  using Autodesk.Revit.UI.Selection;
  using prjEnvironmentConnectorAfter24;

  /// <summary>
  /// The loader's entry to the version-bound ribbon rules: each call reads the current selection
  /// and hands it on to After24.
  /// </summary>
  public class EnvironmentConnectorStatic
  {
    /// <summary>
    /// True when exactly one plain floor without slope-defining sketch lines is selected.
    /// </summary>
    public static bool NeedFloorToToposolidConverterDoVisible(Document doc, Selection sel)
    {
      return After24.NeedFloorToToposolidConverterDoVisible(doc, sel.GetElementIds().ToList());
    }

    /// <summary>
    /// True when any selected toposolid or topography surface has no slope-defining sketch lines.
    /// </summary>
    public static bool NeedMatchRefButtonDoVisibleInModifyPanel(Document doc, Selection sel)
    {
      return After24.NeedMatchRefButtonDoVisibleInModifyPanel(SelectedElements(doc, sel));
    }

    /// <summary>
    /// True when any selected element is a terrain whose topo buttons apply.
    /// </summary>
    public static bool NeedTopoButtonsDoVisibleInModifyPanel(Document doc, Selection sel)
    {
      return SelectedElements(doc, sel).Any(After24.NeedTopoButtonsDoVisibleInModifyPanel);
    }

    private static List<Element> SelectedElements(Document doc, Selection sel)
    {
      return sel.GetElementIds().Select(doc.GetElement).Where(x => x != null).ToList();
    }
  }
}
