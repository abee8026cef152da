using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;

namespace Environment
{
    /// <summary>
    /// This interface contains methods and properties related to theme specific and static buttons (Button.UpdateIcon and SmallIcon and LargeIcon)
    /// </summary>
    public interface IThemeButton
    {
        /// <summary>
        /// Update your image
        /// </summary>
        void UpdateIcon(UITheme theme);

        /// <summary>
        /// Small icon
        /// </summary>
        BitmapImage SmallIcon { get; set; }

        /// <summary>
        /// Large icon
        /// </summary>
        BitmapImage LargeIcon { get; set; }

        /// <summary>
        /// Name of the ribbon item the button creates
        /// </summary>
        string RevitButtonName { get; }
    }

    /// <summary>
    /// This interface contains methods and properties related to changes after the update
    /// </summary>
    public interface IConfigurator
    {
        /// <summary>
        /// General information, version to describe the functionality
        /// </summary>
        void GeneralDescription(UIControlledApplication uiConApp, string EnvDLLName, string ApiTabName, ref Dictionary<IThemeButton, RibbonItem> buttons);

        /// <summary>
        /// Create new button related to version update
        /// </summary>
        void NewVersionAndButton(UIControlledApplication uiConApp, string ApiTabName);

        /// <summary>
        /// Create informative messages before update
        /// </summary>
        void MessagesBeforeUpdate(string ApiTabName);
    }
}
