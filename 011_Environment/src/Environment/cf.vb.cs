using System;
using System.Runtime.CompilerServices;
using Autodesk.Revit.UI;
using System.Windows.Media.Imaging;

namespace Environment
{
    /// <summary>
    /// A ribbon push button whose small and large icons follow the light or dark UI theme. The
    /// icons are held in settable properties so the theme handler can swap them after the button
    /// exists.
    /// </summary>
    internal sealed class ThemeIconButtonOne : RibbonButtonBase, IThemeButton
    {
        private BitmapImage _SmallIcon;

        private BitmapImage _LargeIcon;

        public ThemeIconButtonOne()
        {
            // This sets the icons on construction, so GetSmallIcon and GetLargeIcon never return
            // null before the first theme change.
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
        /// Only UITheme.Light selects the first pair. Every other theme value falls through to the
        /// second pair, so a new theme would get those icons.
        /// </summary>
        public void UpdateIcon(UITheme theme)
        {
            if (theme == UITheme.Light)
            {
                SmallIcon = ResourceImages.ResourceImage075();
                LargeIcon = ResourceImages.ResourceImage076();
            }
            else
            {
                SmallIcon = ResourceImages.ResourceImage077();
                LargeIcon = ResourceImages.ResourceImage078();
            }
        }

        [SpecialName]
        public string GetResourceName()
        {
            return StringDecoder.jb(1483168793);
        }

        [SpecialName]
        public string GetButtonText()
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483188015));
        }

        [SpecialName]
        public string get_RevitButtonName()
        {
            return StringDecoder.jb(1483187413);
        }

        [SpecialName]
        public string ClassName()
        {
            return StringDecoder.jb(1483187396);
        }

        [SpecialName]
        public string GetAvailabilityClassName()
        {
            return string.Empty;
        }

        [SpecialName]
        public ContextualHelp GetContextualHelp()
        {
            return new ContextualHelp(ContextualHelpType.ChmFile, StringDecoder.jb(1483201826));
        }

        [SpecialName]
        public string ToolTipText()
        {
            return string.Empty;
        }

        [SpecialName]
        public string LongDescriptionText()
        {
            return string.Empty;
        }

        [SpecialName]
        public BitmapImage PreviewImage()
        {
            return null;
        }

        [SpecialName]
        public string FolderName()
        {
            return string.Empty;
        }

        /// <summary>
        /// Both parameters are ignored. Resolution always uses an empty version and a fixed name,
        /// so the caller's values cannot change where this button's class is found.
        /// </summary>
        public PushButtonData CreateButton(string version = "", string assemblyName = "Environment.dll")
        {
            string className = new AssemblyLocationResolver().ResolvePath(this, string.Empty, StringDecoder.jb(1483168793));
            return new PushButtonBuilder().BuildPushButton(this, className);
        }
    }
}
