using System;
using System.Runtime.CompilerServices;
using Autodesk.Revit.UI;

namespace Environment
{
    /// <summary>
    /// A push button with fixed icons. The builder adds it only when the version is 2024 or later.
    /// </summary>
    internal sealed class PlainIconButtonThree : RibbonButtonBase
    {
        [SpecialName]
        public string GetResourceName()
        {
            return StringDecoder.jb(1483182977);
        }

        [SpecialName]
        public string GetButtonText()
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483183013));
        }

        [SpecialName]
        public string get_RevitButtonName()
        {
            return StringDecoder.jb(1483182972);
        }

        [SpecialName]
        public string ClassName()
        {
            return StringDecoder.jb(1483182876);
        }

        [SpecialName]
        public string GetAvailabilityClassName()
        {
            return string.Empty;
        }

        /// <summary>
        /// The same image is returned in every theme, with no caching.
        /// </summary>
        [SpecialName]
        public System.Windows.Media.Imaging.BitmapImage GetSmallIcon()
        {
            return ResourceImages.ResourceImage143();
        }

        [SpecialName]
        public System.Windows.Media.Imaging.BitmapImage GetLargeIcon()
        {
            return ResourceImages.ResourceImage144();
        }

        [SpecialName]
        public ContextualHelp GetContextualHelp()
        {
            return new ContextualHelp(ContextualHelpType.ChmFile, StringDecoder.jb(1483182291));
        }

        [SpecialName]
        public string ToolTipText()
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483182232));
        }

        [SpecialName]
        public string LongDescriptionText()
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483182262));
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
        /// The caller already passes an empty version. Here both arguments are replaced anyway by
        /// an empty version and the fixed name.
        /// </summary>
        public PushButtonData CreateButton(string version = "", string assemblyName = "Environment.dll")
        {
            string className = new AssemblyLocationResolver().ResolvePath(this, string.Empty, StringDecoder.jb(1483168793));
            return new PushButtonBuilder().BuildPushButton(this, className);
        }
    }
}
