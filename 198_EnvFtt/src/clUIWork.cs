/*
 * Helpers for the Autodesk.Windows ribbon. They find a panel on a named tab by its Source Id, find
 * an item among a panel's Source items by Id, and move a panel from one tab to another using
 * FindPanel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Windows;
using Microsoft.VisualBasic.CompilerServices;

namespace EnvFtt
{
    public class clUIWork
    {
        public static RibbonPanel FindPanel(string PanelSourceId, string TabName)
        {
            // Matches on P.Source.Id, not on the panel's own Id. The query runs only when Any and
            // First enumerate it, so on a match the tab's panels are scanned twice.
            IEnumerable<RibbonPanel> ribbonPanels = from P in ComponentManager.Ribbon.FindTab(TabName).Panels
                                                    where P.Source.Id == PanelSourceId
                                                    select P;
 
            // If several panels share the Source Id, the first in tab order is returned; if none
            // match, the result is null.
            RibbonPanel ribbonPanel = (!ribbonPanels.Any() ? null : ribbonPanels.First());
            return ribbonPanel;
        }

        public static RibbonItem FindRibbonItemOnPanel(RibbonPanel Panel, string ButtonSourceId)
        {
            // Any exception while scanning, such as from a null Panel or Source, is swallowed, and
            // the method returns null just as when no item matches.
            try
            {
                using (IEnumerator<RibbonItem> Enumerator = Panel.Source.Items.GetEnumerator())
                {
                    while (Enumerator.MoveNext())
                    {
                        RibbonItem It = Enumerator.Current;
                        // Returns the first item whose Id equals ButtonSourceId under
                        // case-sensitive ordinal comparison.
                        if (It.Id == ButtonSourceId)
                        {
                            return It;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
            return null;
        }

        public static void MovePanel(string SourceTabName, string SorcePanelId, string TargetTabName)
        {
            RibbonControl ribbon = ComponentManager.Ribbon;
            RibbonPanel ribbonPanel = clUIWork.FindPanel(SorcePanelId, SourceTabName);
            RibbonTab ribbonTab = ribbon.FindTab(TargetTabName);
            RibbonTab sourceRibbonTab = ribbon.FindTab(SourceTabName);
            // Adding to the target tab before removing from the source leaves the panel on the
            // target only. A panel that was not found is passed on as null.
            ribbonTab.Panels.Add(ribbonPanel);
            sourceRibbonTab.Panels.Remove(ribbonPanel);
        }
    }
}
