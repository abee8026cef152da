using System;
using System.Runtime.CompilerServices;
using Autodesk.Revit.UI;
using System.Windows.Media.Imaging;

namespace Environment
{
    /// <summary>
    /// A themed push button whose class path depends on the caller's version and assembly name. It
    /// also carries a tooltip, a long description and a folder name.
    /// </summary>
    internal sealed class ThemeIconButtonThree : RibbonButtonBase, IThemeButton
    {
        private BitmapImage _SmallIcon;

        private BitmapImage _LargeIcon;

        public ThemeIconButtonThree()
        {
            // The icons are set before first use, so the getters never hand out null to the button
            // builder.
            UpdateIcon(UIThemeManager.CurrentTheme);
        }

        [SpecialName]
        public BitmapImage GetSmallIcon()
        {
            return SmallIcon;
        }

        [SpecialName]
        public BitmapImage GetLargeIcon()
        {
            return LargeIcon;
        }

        public BitmapImage SmallIcon
        {
            get
            {
                return _SmallIcon;
            }
            set
            {
                _SmallIcon = value;
            }
        }

        public BitmapImage LargeIcon
        {
            get
            {
                return _LargeIcon;
            }
            set
            {
                _LargeIcon = value;
            }
        }

        /// <summary>
        /// Only the light theme selects images 185 and 186. Any other theme, including one added
        /// later, gets 183 and 184.
        /// </summary>
        public void UpdateIcon(UITheme theme)
        {
            if (theme == UITheme.Light)
            {
                SmallIcon = ResourceImages.ResourceImage185();
                LargeIcon = ResourceImages.ResourceImage186();
            }
            else
            {
                SmallIcon = ResourceImages.ResourceImage183();
                LargeIcon = ResourceImages.ResourceImage184();
            }
        }

        [SpecialName]
        public string GetResourceName()
        {
            return StringDecoder.jb(1483193877);
        }

        [SpecialName]
        public string GetButtonText()
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483185154));
        }

        [SpecialName]
        public string get_RevitButtonName()
        {
            return StringDecoder.jb(1483193915);
        }

        [SpecialName]
        public string ClassName()
        {
            return StringDecoder.jb(1483193888);
        }

        [SpecialName]
        public string GetAvailabilityClassName()
        {
            return string.Empty;
        }

        [SpecialName]
        public ContextualHelp GetContextualHelp()
        {
            return new ContextualHelp(ContextualHelpType.ChmFile, StringDecoder.jb(1483194314));
        }

        [SpecialName]
        public string ToolTipText()
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483194271));
        }

        [SpecialName]
        public string LongDescriptionText()
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483194303));
        }

        [SpecialName]
        public BitmapImage PreviewImage()
        {
            return null;
        }

        /// <summary>
        /// This folder name is non-empty, unlike the fixed-path buttons, and is handed to the
        /// builder with this instance.
        /// </summary>
        [SpecialName]
        public string FolderName()
        {
            return StringDecoder.jb(1483200064);
        }

        /// <summary>
        /// The version is forwarded, so each application version can map to its own resolved class
        /// path.
        /// </summary>
        public PushButtonData CreateButton(string version = "", string assemblyName = "Environment.dll")
        {
            string className = new ResourcePathFinder().ResolvePath(this, version, assemblyName);
            return new PushButtonBuilder().BuildPushButton(this, className);
        }
    }
}
