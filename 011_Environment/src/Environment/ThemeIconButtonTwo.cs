/*
 * Describes a ribbon push button whose icons follow the Revit UI theme through the IThemeButton
 * contract. The constructor applies the current theme with UpdateIcon, and the image properties
 * return the icon pair it stored. The tooltip, tooltip text and long description are translated
 * each time they are read, and a non-empty folder name is supplied. CreateButton forwards the
 * caller's version and assembly name to ResourcePathFinder and then builds the PushButtonData with
 * PushButtonBuilder.
 */
using System;
using System.Runtime.CompilerServices;
using Autodesk.Revit.UI;
using System.Windows.Media.Imaging;

namespace Environment
{
    internal sealed class ThemeIconButtonTwo : RibbonButtonBase, IThemeButton
    {
        /// <summary>
        /// This field and _LargeIcon are the class's only state. UpdateIcon sets them together, and
        /// SmallImage and LargeImage read them back.
        /// </summary>
        private BitmapImage _SmallIcon;

        private BitmapImage _LargeIcon;

        public ThemeIconButtonTwo()
        {
            // Sets the icons for the current theme before anything else, so the image properties
            // have values from construction on.
            UpdateIcon(UIThemeManager.CurrentTheme);
        }

        [SpecialName]
        public override BitmapImage SmallImage
        {
            get
            {
                // The current field value, so a later theme change made through UpdateIcon shows
                // up here.
                return SmallIcon;
            }
        }

        [SpecialName]
        public override BitmapImage LargeImage
        {
            get
            {
                return LargeIcon;
            }
        }

        public BitmapImage SmallIcon
        {
            get
            {
                return _SmallIcon;
            }
            // Public setters can overwrite the icons directly, outside the theme choice in
            // UpdateIcon.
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
            // Light picks 099/100 and every other theme picks 097/098, so the light pair is the
            // higher-numbered one.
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
        public override string AssemblyName
        {
            get
            {
                return StringDecoder.jb(1483191403);
            }
        }

        [SpecialName]
        public override string RevitButtonToolTip
        {
            get
            {
                // Translated at the moment of each read, with no caching in this class.
                return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483185401));
            }
        }

        [SpecialName]
        public override string RevitButtonName
        {
            get
            {
                return StringDecoder.jb(1483185354);
            }
        }

        [SpecialName]
        public override string ClassName
        {
            get
            {
                return StringDecoder.jb(1483191666);
            }
        }

        [SpecialName]
        public override string GuideID
        {
            get
            {
                return string.Empty;
            }
        }

        [SpecialName]
        public override ContextualHelp ContextualHelp
        {
            get
            {
                // Each read returns a new ContextualHelp pointing at a CHM file named by
                // StringDecoder.jb.
                return new ContextualHelp(ContextualHelpType.ChmFile, StringDecoder.jb(1483191806));
            }
        }

        [SpecialName]
        public override string ToolTipText
        {
            get
            {
                return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483191598));
            }
        }

        [SpecialName]
        public override string LongDescriptionText
        {
            get
            {
                return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483190981));
            }
        }

        [SpecialName]
        public override BitmapImage PreviewImage
        {
            get
            {
                return null;
            }
        }

        [SpecialName]
        public override string FolderName
        {
            get
            {
                // A non-empty folder name, in line with resolving the location through
                // ResourcePathFinder.
                return StringDecoder.jb(1483210235);
            }
        }

        public override PushButtonData CreateButton(string version = "", string assemblyName = "Environment.dll")
        {
            // Version and assemblyName pass straight through. If both are omitted, the finder
            // receives an empty version and "Environment.dll".
            string className = new ResourcePathFinder().ResolvePath(this, version, assemblyName);
            return new PushButtonBuilder().BuildPushButton(this, className);
        }
    }
}
