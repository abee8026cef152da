/*
 * Links the visibility of items in one ribbon panel to the visibility of another panel.
 * TrySubscribeToPanel stores a tab id in a static field and attaches OnPanelPropertyChanged to the
 * first panel, across all tabs, whose Cookie equals a decoded value. The handler later uses the
 * stored id to build a source id and look up a target panel. TrySubscribeToPanel must run before
 * any notification, and each successful call adds one more subscription. When license conditions
 * match, item 2 of every row panel is shown exactly when the watched panel is hidden.
 */
using Autodesk.Windows;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

sealed class RibbonPanelHelper
{
    /// <summary>
    /// Shared by FindPanelById and the handler. It is set on every subscribe attempt, even a failed
    /// one.
    /// </summary>
    private static string tabId;

    public static bool TrySubscribeToPanel(string id)
    {
        tabId = id;
        try
        {
            if (ComponentManager.Ribbon != null)
            {
                var tabs = ComponentManager.Ribbon?.Tabs;
                var panels = tabs?.SelectMany<RibbonTab, RibbonPanel>(tab => tab.Panels);
                // Only the first panel with a matching Cookie across all tabs is watched.
                var panel = panels?.FirstOrDefault(item => item.Cookie.Equals(StringDecoder.Decode(1483201734)));
                if (panel != null)
                {
                    panel.PropertyChanged += new PropertyChangedEventHandler(RibbonPanelHelper.OnPanelPropertyChanged);
                    return true;
                }
            }
        }
        catch (Exception ex)
        {
            ProjectData.SetProjectError(ex);
            ProjectData.ClearProjectError();
        }

        // Returns false when there is no ribbon, no matching panel, or an exception was swallowed.
        return false;
    }

    public static RibbonPanel FindPanelById(string panelId)
    {
        RibbonPanel result;
        // Looks in the tab named by the stored tabId, matching Source.Id exactly with a binary
        // comparison. Returns null when no panel matches.
        var source = ComponentManager.Ribbon.FindTab(tabId).Panels
            .Where<RibbonPanel>(panel => Operators.CompareString(panel.Source.Id, panelId, false) == 0);
        if (source.Any<RibbonPanel>())
        {
            result = source.First<RibbonPanel>();
        }
        else
        {
            result = null;
        }

        return result;
    }

    public static void OnPanelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only one property name is acted on; every other change notification is ignored.
        if (e.PropertyName.Equals(StringDecoder.Decode(1483169758)))
        {
            var panel = sender as RibbonPanel;
            if (panel != null)
            {
                // Items in the target panel are set to the opposite of this value.
                var isVisible = panel.IsVisible;
                var targetPanel = RibbonPanelHelper.FindPanelById(StringDecoder.Decode(1483169527) + tabId + StringDecoder.Decode(1483201724));
                // The target must exist, and its first item must be a row panel (not a split
                // button) holding at most three items. Otherwise nothing changes.
                if (targetPanel != null && targetPanel.Source.Items.Count > 0 && targetPanel.Source.Items[0].GetType() != typeof(RibbonSplitButton) && targetPanel.Source.Items[0] is RibbonRowPanel && ((RibbonRowPanel)targetPanel.Source.Items[0]).Items.Count <= 3)
                {
                    try
                    {
                        var state = license.License.GetState();
                        // The license must not be a trial, must be connected and must not be
                        // active, and its type must equal one of two decoded values. The & and |
                        // operators evaluate every operand.
                        if (!state.isTrial & state.connect & !state.isActive && (Operators.CompareString(state.licenseType, StringDecoder.Decode(1483201705), false) == 0 | Operators.CompareString(state.licenseType, StringDecoder.Decode(1483201626), false) == 0))
                        {
                            foreach (var item in targetPanel.Source.Items)
                            {
                                // Every row panel in the target gets its item at index 2 set, not
                                // just the first row panel checked above.
                                if (item.GetType() == typeof(RibbonRowPanel))
                                {
                                    ((RibbonRowPanel)item).Items[2].IsVisible = !isVisible;
                                }
                            }

                            // Asks WPF to re-query command CanExecute states so the ribbon
                            // refreshes after the visibility change.
                            CommandManager.InvalidateRequerySuggested();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors from the license query or item access are swallowed, leaving
                        // visibility as it was.
                        ProjectData.SetProjectError(ex);
                        ProjectData.ClearProjectError();
                    }
                }
            }
        }
    }
}
