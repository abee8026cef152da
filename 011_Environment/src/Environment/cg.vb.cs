using System;
using System.Runtime.CompilerServices;
using Autodesk.Revit.UI;
using System.Windows.Media.Imaging;

namespace Environment
{
    /// <summary>
    /// A themed push button like the others, but it also supplies a tooltip, a long description and
    /// a folder name. Unlike the fixed-path buttons, its class path comes from the caller's version
    /// and assembly name.
    /// </summary>
    internal sealed class ThemeIconButtonTwo : RibbonButtonBase, IThemeButton
    {
        private BitmapImage _SmallIcon;

        private BitmapImage _LargeIcon;

        public ThemeIconButtonTwo()
        {
            // The icons are assigned here so they exist before CreateButton builds the button data
            // from them.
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
        /// The light theme takes the higher-numbered images. Any non-light theme takes the lower
        /// pair, so the pairing is not in resource order.
        /// </summary>
        public void UpdateIcon(UITheme theme)
        {
            if (theme == UITheme.Light)
            {
                SmallIcon = ResourceImages.ResourceImage099();
                LargeIcon = ResourceImages.ResourceImage100();
            }
            else
            {
                SmallIcon = ResourceImages.ResourceImage097();
                LargeIcon = ResourceImages.ResourceImage098();
            }
        }

        [SpecialName]
        public string GetResourceName()
        {
            return StringDecoder.jb(1483191403);
        }

        [SpecialName]
        public string GetButtonText()
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483185401));
        }

        [SpecialName]
        public string get_RevitButtonName()
        {
            return StringDecoder.jb(1483185354);
        }

        [SpecialName]
        public string ClassName()
        {
            return StringDecoder.jb(1483191666);
        }

        [SpecialName]
        public string GetAvailabilityClassName()
        {
            return string.Empty;
        }

        [SpecialName]
        public ContextualHelp GetContextualHelp()
        {
            return new ContextualHelp(ContextualHelpType.ChmFile, StringDecoder.jb(1483191806));
        }

        /// <summary>
        /// The tooltip and long description pass through the translator at call time, so they
        /// follow the current language.
        /// </summary>
        [SpecialName]
        public string ToolTipText()
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483191598));
        }

        [SpecialName]
        public string LongDescriptionText()
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483190981));
        }

        [SpecialName]
        public BitmapImage PreviewImage()
        {
            return null;
        }

        [SpecialName]
        public string FolderName()
        {
            return StringDecoder.jb(1483210235);
        }

        /// <summary>
        /// Unlike the fixed-path buttons, this passes version and assemblyName through. A different
        /// version can therefore resolve a different class path.
        /// </summary>
        public PushButtonData CreateButton(string version = "", string assemblyName = "Environment.dll")
        {
            string className = new ResourcePathFinder().ResolvePath(this, version, assemblyName);
            return new PushButtonBuilder().BuildPushButton(this, className);
        }
    }
}
