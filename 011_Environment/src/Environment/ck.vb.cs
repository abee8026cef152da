using System;
using System.Runtime.CompilerServices;
using Autodesk.Revit.UI;

namespace Environment
{
    /// <summary>
    /// A push button with fixed icons that ignores the UI theme. It lacks IThemeButton, so theme
    /// updates never reach it.
    /// </summary>
    internal sealed class PlainIconButtonTwo : RibbonButtonBase
    {
        [SpecialName]
        public string GetResourceName()
        {
            return StringDecoder.jb(1483193223);
        }

        [SpecialName]
        public string GetButtonText()
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483193252));
        }

        [SpecialName]
        public string get_RevitButtonName()
        {
            return StringDecoder.jb(1483193156);
        }

        [SpecialName]
        public string ClassName()
        {
            return StringDecoder.jb(1483193197);
        }

        [SpecialName]
        public string GetAvailabilityClassName()
        {
            return string.Empty;
        }

        /// <summary>
        /// Each call fetches the image again, and the same pair is used in every theme.
        /// </summary>
        [SpecialName]
        public System.Windows.Media.Imaging.BitmapImage GetSmallIcon()
        {
            return ResourceImages.ResourceImage125();
        }

        [SpecialName]
        public System.Windows.Media.Imaging.BitmapImage GetLargeIcon()
        {
            return ResourceImages.ResourceImage126();
        }

        [SpecialName]
        public ContextualHelp GetContextualHelp()
        {
            return new ContextualHelp(ContextualHelpType.ChmFile, StringDecoder.jb(1483193143));
        }

        [SpecialName]
        public string ToolTipText()
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483192553));
        }

        [SpecialName]
        public string LongDescriptionText()
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483192448));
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
        /// Both arguments are ignored. An empty version and a fixed name decide the class path,
        /// whatever the caller supplies.
        /// </summary>
        public PushButtonData CreateButton(string version = "", string assemblyName = "Environment.dll")
        {
            string className = new AssemblyLocationResolver().ResolvePath(this, string.Empty, StringDecoder.jb(1483168793));
            return new PushButtonBuilder().BuildPushButton(this, className);
        }
    }
}
