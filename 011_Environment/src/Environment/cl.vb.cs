using System;
using System.Runtime.CompilerServices;
using Autodesk.Revit.UI;
using System.Windows.Media.Imaging;

namespace Environment
{
    /// <summary>
    /// A themed push button with no tooltip, long description or folder. Its resource name is the
    /// same fixed value the fixed-path buttons pass as their assembly name.
    /// </summary>
    internal sealed class ThemeIconButtonFive : RibbonButtonBase, IThemeButton
    {
        private BitmapImage _SmallIcon;

        private BitmapImage _LargeIcon;

        public ThemeIconButtonFive()
        {
            // The icons are set in the constructor so they are ready before CreateButton reads
            // them.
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
        /// Here the light theme takes the lower pair, 43 and 44, and other themes take 45 and 46.
        /// Some other buttons use the reverse, so check each mapping on its own.
        /// </summary>
        public void UpdateIcon(UITheme theme)
        {
            if (theme == UITheme.Light)
            {
                SmallIcon = ResourceImages.ResourceImage043();
                LargeIcon = ResourceImages.ResourceImage044();
            }
            else
            {
                SmallIcon = ResourceImages.ResourceImage045();
                LargeIcon = ResourceImages.ResourceImage046();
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
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483198669));
        }

        [SpecialName]
        public string get_RevitButtonName()
        {
            return StringDecoder.jb(1483198698);
        }

        [SpecialName]
        public string ClassName()
        {
            return StringDecoder.jb(1483198608);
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
        /// The version and assemblyName are discarded. The resolver always receives an empty
        /// version and the fixed name.
        /// </summary>
        public PushButtonData CreateButton(string version = "", string assemblyName = "Environment.dll")
        {
            string className = new AssemblyLocationResolver().ResolvePath(this, string.Empty, StringDecoder.jb(1483168793));
            return new PushButtonBuilder().BuildPushButton(this, className);
        }
    }
}
