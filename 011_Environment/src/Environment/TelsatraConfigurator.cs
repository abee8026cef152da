/*
 * Adds a "QA" panel to the given tab. The panel holds one split button whose dropdown lists seven
 * push buttons, each built by a different theme-button helper class. Six of those helpers receive
 * the shared buttons dictionary by reference; the help button helper does not.
 */
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Reflection;

namespace Environment
{
    public class TelsatraConfigurator : IConfigurator
    {
        public TelsatraConfigurator()
        {
        }

        public void NewVersionAndButton(UIControlledApplication uiConApp, string ApiTabName)
        {
             
        }

        public void MessagesBeforeUpdate(string ApiTabName)
        {
             
        }

        /// <summary>
        /// Explicit implementation, so this method is reachable only through an IConfigurator
        /// reference.
        /// </summary>
        void IConfigurator.GeneralDescription(UIControlledApplication uiConApp, string apiTabName, string tabName, ref Dictionary<IThemeButton, RibbonItem> buttons)
        {
            string path = Assembly.GetExecutingAssembly().Location;
            Autodesk.Revit.UI.SplitButtonData qa1_ = new Autodesk.Revit.UI.SplitButtonData("1_QA_", " ");
            SplitButton qa1 = (SplitButton)uiConApp.CreateRibbonPanel(tabName, "QA").AddItem(qa1_);

            // With synchronization off, picking a child does not replace the button shown on top
            // of the split.
            qa1.IsSynchronizedWithCurrentItem = false;
            
            PushButtonData QA1_1 = new DictionaryThemeButton(ref buttons).CreateButton(string.Empty, Strings.qa);
            PushButtonData QA1_2 = new RegisteredThemeButton(ref buttons).CreateButton(string.Empty, Strings.qa);
            PushButtonData QA1_3 = new ThemedButtonRegistered(ref buttons).CreateButton(string.Empty, Strings.qa);
            PushButtonData QA1_4 = new ThemedHelpButton().CreateButton(string.Empty, Strings.qa);
            PushButtonData QA1_5 = new ThemedRegisteredButton(ref buttons).CreateButton(string.Empty, Strings.qa);
            PushButtonData QA1_6 = new RegisteredRibbonButton(ref buttons).CreateButton(string.Empty, Strings.qa);
            PushButtonData QA1_7 = new ThemeAwareButtonA(ref buttons).CreateButton(string.Empty, Strings.qa);

            // Items appear in the dropdown in the order they are added, so QA1_2 ends up last even
            // though it was created second.
            qa1.AddPushButton(QA1_1);
            qa1.AddPushButton(QA1_3);
            qa1.AddPushButton(QA1_4);
            qa1.AddPushButton(QA1_5);
            qa1.AddPushButton(QA1_6);
            qa1.AddPushButton(QA1_7);
            qa1.AddPushButton(QA1_2);
        }
    }
}
