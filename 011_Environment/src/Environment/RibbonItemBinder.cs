/*
 * Fills in the values of a button-to-ribbon-item dictionary by finding, for each key, the Revit
 * ribbon item on the given tab whose name matches the key's RevitButtonName. The lookup scans the
 * tab's panels, their top-level items, and one level of children inside split buttons, pulldown
 * buttons and item lists. Names are compared case-insensitively. A key with no match keeps the
 * value it already had.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;

namespace Environment
{
    public class RibbonItemBinder
    {
        /// <summary>
        /// Привязывает элементы ленты Revit к кнопкам, ищет RibbonItem по имени.
        /// </summary>
        public static void BindAll(UIControlledApplication uiConApp, string ApiTabName,Dictionary<IThemeButton, RibbonItem> buttons)
        {
            var panels = uiConApp.GetRibbonPanels(ApiTabName);

            // Walking a copy of the keys lets the loop write values back into the same dictionary.
            foreach (var button in new List<IThemeButton>(buttons.Keys))
            {
                RibbonItem ribbonItem = FindRibbonItemRecursive(panels, button.RevitButtonName);
                if (ribbonItem != null)
                {
                    buttons[button] = ribbonItem;
                }
                else
                {
                    button.RevitButtonName.ToString();
                }
            }
        }
        /// <summary>
        /// Ищет RibbonItem по имени во всех панелях и подменю.
        /// </summary>
        private static RibbonItem FindRibbonItemRecursive(IEnumerable<RibbonPanel> panels, string name)
        {
            foreach (var panel in panels)
            {
                foreach (var item in panel.GetItems())
                {
                    // The first match in panel and item order wins, so duplicate names resolve to
                    // the earliest item.
                    if (item.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                        return item;

                    // Only direct children are checked, so items nested deeper than one level
                    // below a top item are never found.
                    if (item is SplitButton split)
                    {
                        foreach (var pushBtn in split.GetItems())
                            if (pushBtn.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                                return pushBtn;
                    }

                    if (item is PulldownButton pulldown)
                    {
                        foreach (var subItem in pulldown.GetItems())
                            if (subItem.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                                return subItem;
                    }

                    if (item is IList<RibbonItem> subItems)
                    {
                        foreach (var subItem in subItems)
                            if (subItem.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                                return subItem;
                    }
                }
            }
            return null;
        }
    }
}
