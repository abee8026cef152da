/*
 * Attaches contextual help URLs to the ribbon buttons on a tab. ApplyHelpLinksToTab chooses a JSON
 * file location from the Revit version. It loads a name-to-URL map from that file into the static
 * helpLinks and then walks every item of every panel on the tab. ApplyHelpLinksToButtons recurses
 * into split buttons, pulldown buttons and item lists, so nested push buttons get links too. A
 * button gets a link only when its Name is a key in the map.
 */
using Autodesk.Revit.UI;
using license;
using Microsoft.VisualBasic.CompilerServices;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Environment
{
    public class HelpLinksManager
    {
        /// <summary>
        /// Typed as object, but it holds the Dictionary&lt;string, string&gt; from the latest load,
        /// which ApplyHelpLinksToTab casts back.
        /// </summary>
        public static object helpLinks = new Dictionary<string, string>();

        public HelpLinksManager() { }

        public static Dictionary<string, string> LoadHelpLinksJson(string filePath)
        {
            // A missing file yields an empty map, so no button gets help and no exception is
            // raised.
            if (!File.Exists(filePath))
                return new Dictionary<string, string>();

            string jsonString = File.ReadAllText(filePath);
            // Expects a flat JSON object of string keys and string values; JSON text of null
            // deserializes to null, which the caller checks for.
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonString);
        }
        public static void ApplyHelpLinksToTab(UIControlledApplication uiApp, string tabName)
        {
            // Caps the version text at the decoded threshold. The comparison is binary on strings,
            // so any version that sorts above the threshold is treated as the threshold itself.
            string strVers = (Operators.CompareString(uiApp.ControlledApplication.VersionNumber, StringDecoder.Decode(1483168855), false) > 0) ? StringDecoder.Decode(1483168855) : Conversions.ToString(uiApp.ControlledApplication.VersionNumber);

            string assemblyFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string jsonFilePath;
            // Because of the cap, this holds exactly when the version is at or above the
            // threshold. Those versions look in the assembly folder's parent, and older ones look
            // in the assembly folder itself.
            if (Operators.CompareString(strVers, StringDecoder.Decode(1483168855), false) >= 0)
            {
                var rootFolder = Directory.GetParent(assemblyFolder).FullName;
                jsonFilePath = Path.Combine(rootFolder, StringDecoder.Decode(1483168783), StringDecoder.Decode(1483168384));
            }
            else
            {
                jsonFilePath = Path.Combine(assemblyFolder, StringDecoder.Decode(1483168783), StringDecoder.Decode(1483168384));
            }

            helpLinks = LoadHelpLinksJson(jsonFilePath);
            if (helpLinks != null && uiApp != null)
            {
                List<RibbonPanel> panels = uiApp.GetRibbonPanels(tabName);

                foreach (RibbonPanel panel in panels)
                {

                    foreach (RibbonItem item in panel.GetItems())
                    {
                        ApplyHelpLinksToButtons(item, (Dictionary<string, string>)helpLinks);
                    }
                }
            }
        }

        /// <summary>
        /// Recursion passes exportState on to nested items. The suffix added to each URL is
        /// exportStatePastFix, which stays empty, so links are used exactly as stored in the map.
        /// </summary>
        private static void ApplyHelpLinksToButtons(RibbonItem item, Dictionary<string, string> helpLinks, License.ExportState exportState = null)
        {
            if (item != null)
            {
                string exportStatePastFix = string.Empty;
                if (item is PushButton)
                {
                    PushButton pbt = (PushButton)item;
                    string btn_AsmName = pbt.Name;

                    if (helpLinks.ContainsKey(btn_AsmName))
                    {
                        pbt.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, helpLinks[btn_AsmName] + exportStatePastFix));
                    }
                }
                else if (item is SplitButton)
                {
                    SplitButton garritro = (SplitButton)item;
                    string btn_AsmName = garritro.Name;

                    if (helpLinks.ContainsKey(btn_AsmName))
                    {
                        garritro.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, helpLinks[btn_AsmName] + exportStatePastFix));
                    }

                    // Each member of the split button is visited, so members can carry their own
                    // links apart from the split button's.
                    foreach (PushButton pb in garritro.GetItems())
                    {
                        ApplyHelpLinksToButtons(pb, helpLinks, exportState);
                    }
                }
                else if (item is PulldownButton)
                {
                    PulldownButton plbt = (PulldownButton)item;
                    string btn_AsmName = plbt.Name;

                    if (helpLinks.ContainsKey(btn_AsmName))
                    {
                        plbt.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, helpLinks[btn_AsmName] + exportStatePastFix));
                    }

                    foreach (RibbonItem pbt in plbt.GetItems())
                    {
                        ApplyHelpLinksToButtons(pbt, helpLinks, exportState);
                    }
                }
                else if (item is IList<RibbonItem>)
                {
                    foreach (RibbonItem pbt in (IList<RibbonItem>)item)
                    {
                        ApplyHelpLinksToButtons(pbt, helpLinks, exportState);
                    }
                }
            }
        }
    }
}
