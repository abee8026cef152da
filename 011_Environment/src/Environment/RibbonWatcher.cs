/*
 * Keeps the contextual help of Revit split buttons in step with the child button currently shown
 * on them. Start finds the ribbon tab with the given title and walks its panels. It hooks
 * PropertyChanged on the split buttons it finds among panel items, row panels and nested splits.
 * When a split button's Current changes, the handler copies the child's help source onto the
 * split. If a help link is stored for the child's id suffix, it is also set as URL help on the
 * Revit API split button registered under the split's own id suffix.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;

namespace Environment
{
    public class RibbonWatcher
    {
        public RibbonWatcher()
        {
               
        }
        static Dictionary<string, Autodesk.Revit.UI.SplitButton> splitButtons;
        /// <summary>
        /// Set once a scan has been attempted, whether it succeeded or threw, so later Start calls
        /// return true without scanning again.
        /// </summary>
        static bool IsInit = false;

        public static bool Start(string tabName, Dictionary<string, string> helpLinks, Dictionary<string, Autodesk.Revit.UI.SplitButton> splbuttons)
        {
            if (IsInit)
                return true;
            try
            {
                splitButtons = splbuttons;
                var ribbon = Autodesk.Windows.ComponentManager.Ribbon;
                if (ribbon == null)
                    return false;

                var tab = ribbon.Tabs.FirstOrDefault(e => e.Title == tabName);
                if (tab == null)
                    return false;

                foreach (var panel in tab.Panels)
                {
                    if (panel.Source != null)
                        foreach (var item in panel.Source.Items)
                            ProcessItem(item);
                }

                IsInit = true;
                return true;
            }
            catch (Exception ex)
            {
                IsInit = true;
                return false;
            }
        }

        /// <summary>
        /// Items other than split buttons and row panels are ignored; a split button nested inside
        /// another split is hooked as well.
        /// </summary>
        static void ProcessItem(object item)
        {
            switch (item)
            {
                case Autodesk.Windows.RibbonSplitButton splitButton:
                    splitButton.PropertyChanged += HandlePropertyChanged;
                    foreach (var child in splitButton.Items)
                        ProcessItem(child);
                    break;
                case Autodesk.Windows.RibbonRowPanel rowPanel:
                    foreach (var subItem in rowPanel.Items)
                        ProcessItem(subItem);
                    break;
            }
        }

        static void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Current")
            {
                var splitButton = sender as Autodesk.Windows.RibbonSplitButton;
                if (splitButton != null && splitButton.Current != null)
                {
                    splitButton.HelpSource = splitButton.Current.HelpSource;

                    if (splitButton.Current is Autodesk.Windows.RibbonButton rb)
                    {
                        string helpLink = null;
                        // Ids are split on '%' and the last segment is the key, so "a%b%Btn1"
                        // gives "Btn1".
                        string key = splitButton.Id.Split('%').Last();
                        object[] args = { rb.Id.Split('%').Last(), helpLink };
                        // The true in the second slot makes the late-bound TryGetValue copy its
                        // out value back into args[1].
                        bool[] copyBack = { false, true };
                        object found = Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateGet(
                            HelpLinksManager.helpLinks, null, "TryGetValue", args, null, null, copyBack);
                        if (copyBack[1])
                            helpLink = (string)Microsoft.VisualBasic.CompilerServices.Conversions.ChangeType(args[1], typeof(string));
                        if (Microsoft.VisualBasic.CompilerServices.Conversions.ToBoolean(found))
                        {
                            // The split button's id suffix must be a key in the dictionary passed
                            // to Start, or the indexer throws.
                            splitButtons[key].SetContextualHelp(
                                new Autodesk.Revit.UI.ContextualHelp(Autodesk.Revit.UI.ContextualHelpType.Url, helpLink));
                        }
                    }
                }
            }
        }
    }
}
