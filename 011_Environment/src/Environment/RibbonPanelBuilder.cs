/*
 * Builds the add-in's ribbon panel unless a registry value marks the environment as blocked, in
 * which case nothing at all is created. AddThemeButtons makes the panel, adds push buttons and a
 * split button holding two more, and records the theme-aware button with its RibbonItem in the
 * caller's dictionary. IsBlockedEnvironment is the gate it checks first.
 */
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Autodesk.Revit.UI;

namespace Environment
{
    internal sealed class RibbonPanelBuilder
    {
        internal static void AddThemeButtons(UIControlledApplication application, string version, string s_Ribbon, ref Dictionary<IThemeButton, RibbonItem> listForDoc)
        {
            if (!IsBlockedEnvironment())
            {
                // The panel is created with s_Ribbon as both its tab and its panel name.
                RibbonPanel ribbonPanel = application.CreateRibbonPanel(s_Ribbon, s_Ribbon);
                ThemedRibbonButtonAlt magiccodebutton = new ThemedRibbonButtonAlt();
                PushButtonData itemData = magiccodebutton.CreateButton(version, StringDecoder.jb(1483168793));
                PushButtonData environmentPanel = new ThemedRevitButton().CreateButton(version, StringDecoder.jb(1483168793));
                PushButtonData rcDiagramOld = new PlainIconButtonThree().CreateButton(string.Empty, StringDecoder.jb(1483168793));
                // Convert.ToInt32 throws FormatException for a non-numeric version, by which point
                // the panel already exists but holds no items. With "2023" this button is skipped;
                // with "2024" it is placed first, ahead of the two items added below.
                if (Convert.ToInt32(version) >= 2024)
                {
                    ribbonPanel.AddItem(rcDiagramOld);
                }
                RibbonItem pushButton = ribbonPanel.AddItem(itemData);
                ribbonPanel.AddItem(environmentPanel);
                // Only this button is recorded, paired with the RibbonItem the panel returned, so
                // a caller can reach both the IThemeButton and its ribbon item later.
                listForDoc.Add(magiccodebutton, pushButton);
                SplitButtonData splitButtonData = new SplitButtonData(StringDecoder.jb(1483168318), StringDecoder.jb(1483168290));
                // AddItem returns a RibbonItem, so it is cast to SplitButton. The split button has
                // to be on the panel before push buttons can be added to it.
                SplitButton splitButton = (SplitButton)ribbonPanel.AddItem(splitButtonData);
                PushButtonData linear_duct = new PlainImageButton().CreateButton(version, StringDecoder.jb(1483168793));
                PushButtonData duct_advanced = new ArchiveButton().CreateButton(version, StringDecoder.jb(1483168793));
                // The two push buttons are added in this order: first the PlainImageButton, then
                // the ArchiveButton.
                splitButton.AddPushButton(linear_duct);
                splitButton.AddPushButton(duct_advanced);
            }
        }

        internal static bool IsBlockedEnvironment()
        {
            // Compares case-sensitively because TextCompare is false. An exact match means the
            // environment is blocked, and AddThemeButtons then adds nothing.
            return Operators.CompareString(RegistryStore.ReadStringValue(StringDecoder.jb(1483168727), StringDecoder.jb(1483169222), StringDecoder.jb(1483169257)), StringDecoder.jb(1483169249), TextCompare: false) == 0;
        }
    }
}
