using System;
using System.Runtime.CompilerServices;
using Autodesk.Revit.UI;

namespace Environment
{
    /// <summary>
    /// A push button with one fixed pair of icons that does not react to theme changes. It does not
    /// implement IThemeButton, so no theme update reaches it.
    /// </summary>
    internal sealed class PlainIconButton : RibbonButtonBase
    {
        [SpecialName]
        public string GetResourceName()
        {
            return StringDecoder.jb(1483189938);
        }

        [SpecialName]
        public string GetButtonText()
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483186130));
        }

        [SpecialName]
        public string get_RevitButtonName()
        {
            return StringDecoder.jb(1483189851);
        }

        [SpecialName]
        public string ClassName()
        {
            return StringDecoder.jb(1483189838);
        }

        [SpecialName]
        public string GetAvailabilityClassName()
        {
            return string.Empty;
        }

        /// <summary>
        /// A new image is requested on every call. Nothing is cached here.
        /// </summary>
        [SpecialName]
        public System.Windows.Media.Imaging.BitmapImage GetSmallIcon()
        {
            return ResourceImages.ResourceImage033();
        }

        [SpecialName]
        public System.Windows.Media.Imaging.BitmapImage GetLargeIcon()
        {
            return ResourceImages.ResourceImage034();
        }

        [SpecialName]
        public ContextualHelp GetContextualHelp()
        {
            return new ContextualHelp(ContextualHelpType.ChmFile, StringDecoder.jb(1483189858));
        }

        [SpecialName]
        public string ToolTipText()
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483189807));
        }

        [SpecialName]
        public string LongDescriptionText()
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483190223));
        }

        [SpecialName]
        public System.Windows.Media.Imaging.BitmapImage PreviewImage()
        {
            return null;
        }

        [SpecialName]
        public string FolderName()
        {
            return string.Empty;
        }

        /// <summary>
        /// The version and assemblyName arguments are ignored. An empty version and a fixed name
        /// are always used, whatever the panel builder passes.
        /// </summary>
        public PushButtonData CreateButton(string version = "", string assemblyName = "Environment.dll")
        {
            string className = new AssemblyLocationResolver().ResolvePath(this, string.Empty, StringDecoder.jb(1483168793));
            return new PushButtonBuilder().BuildPushButton(this, className);
        }
    }
}
