using System;
using System.Runtime.CompilerServices;
using Autodesk.Revit.UI;
using System.Windows.Media.Imaging;

namespace Environment
{
    /// <summary>
    /// A themed push button that, alone in this group, names an availability class. The ribbon can
    /// therefore enable or disable it by context.
    /// </summary>
    internal sealed class ThemeIconButtonFour : RibbonButtonBase, IThemeButton
    {
        private BitmapImage _SmallIcon;

        private BitmapImage _LargeIcon;

        public ThemeIconButtonFour()
        {
            // The icons are assigned before any getter runs, so building the button never sees
            // null images.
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

        public void UpdateIcon(UITheme theme)
        {
            if (theme == UITheme.Light)
            {
                SmallIcon = ResourceImages.ResourceImage223();
                LargeIcon = ResourceImages.ResourceImage224();
            }
            else
            {
                SmallIcon = ResourceImages.ResourceImage221();
                LargeIcon = ResourceImages.ResourceImage222();
            }
        }

        [SpecialName]
        public string GetResourceName()
        {
            return StringDecoder.jb(1483189110);
        }

        [SpecialName]
        public string GetButtonText()
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483189008));
        }

        [SpecialName]
        public string get_RevitButtonName()
        {
            return StringDecoder.jb(1483189042);
        }

        [SpecialName]
        public string ClassName()
        {
            return StringDecoder.jb(1483188447);
        }

        /// <summary>
        /// This returns the same decoded value as ClassName, so one type serves as both the command
        /// and its availability check.
        /// </summary>
        [SpecialName]
        public string GetAvailabilityClassName()
        {
            return StringDecoder.jb(1483188447);
        }

        [SpecialName]
        public ContextualHelp GetContextualHelp()
        {
            return new ContextualHelp(ContextualHelpType.ChmFile, StringDecoder.jb(1483199120));
        }

        [SpecialName]
        public string ToolTipText()
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483188477));
        }

        [SpecialName]
        public string LongDescriptionText()
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483188374));
        }

        [SpecialName]
        public BitmapImage PreviewImage()
        {
            return null;
        }

        [SpecialName]
        public string FolderName()
        {
            return StringDecoder.jb(1483199010);
        }

        /// <summary>
        /// Resolution depends on the caller's version and assembly name, so changing either changes
        /// the class path.
        /// </summary>
        public PushButtonData CreateButton(string version = "", string assemblyName = "Environment.dll")
        {
            string className = new ResourcePathFinder().ResolvePath(this, version, assemblyName);
            return new PushButtonBuilder().BuildPushButton(this, className);
        }
    }
}
