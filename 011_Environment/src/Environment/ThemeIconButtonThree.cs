/*
 * Describes a theme-aware ribbon push button. UpdateIcon stores a small and large icon for the
 * given UI theme, the constructor runs it once with the current theme, and SmallImage and
 * LargeImage return what was stored. Its tooltip, tooltip text and description are translated when
 * read, and it has a folder name. CreateButton passes the caller's version and assembly name to
 * ResourcePathFinder and gives the result and this object to PushButtonBuilder.
 */
using System;
using System.Runtime.CompilerServices;
using Autodesk.Revit.UI;
using System.Windows.Media.Imaging;

namespace Environment
{
    internal sealed class ThemeIconButtonThree : RibbonButtonBase, IThemeButton
    {
        /// <summary>
        /// These backing fields hold the icon pair. They are written by UpdateIcon or by the public
        /// setters, and read by the image overrides.
        /// </summary>
        private BitmapImage _SmallIcon;

        private BitmapImage _LargeIcon;

        public ThemeIconButtonThree()
        {
            // Both icons are set here for the current theme, before any other member can run.
            UpdateIcon(UIThemeManager.CurrentTheme);
        }

        [SpecialName]
        public override BitmapImage SmallImage
        {
            get
            {
                // Returns the field, so the image follows the most recent UpdateIcon call.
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
            // The public setter allows a direct replacement that skips the theme check.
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
            // Light chooses 185/186 and any other theme chooses 183/184, so the light pair has the
            // higher numbers here.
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
        public override string AssemblyName
        {
            get
            {
                return StringDecoder.jb(1483193877);
            }
        }

        [SpecialName]
        public override string RevitButtonToolTip
        {
            get
            {
                // The translator is looked up again on each read, and nothing is cached.
                return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483185154));
            }
        }

        [SpecialName]
        public override string RevitButtonName
        {
            get
            {
                return StringDecoder.jb(1483193915);
            }
        }

        [SpecialName]
        public override string ClassName
        {
            get
            {
                return StringDecoder.jb(1483193888);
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
                // A new ContextualHelp of type ChmFile is built for each read.
                return new ContextualHelp(ContextualHelpType.ChmFile, StringDecoder.jb(1483194314));
            }
        }

        [SpecialName]
        public override string ToolTipText
        {
            get
            {
                return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483194271));
            }
        }

        [SpecialName]
        public override string LongDescriptionText
        {
            get
            {
                return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483194303));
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
                // A non-empty folder name, which fits the ResourcePathFinder route in
                // CreateButton, unlike the empty-folder buttons.
                return StringDecoder.jb(1483200064);
            }
        }

        public override PushButtonData CreateButton(string version = "", string assemblyName = "Environment.dll")
        {
            // Arguments are forwarded unchanged. With no arguments, ResourcePathFinder gets an
            // empty version and "Environment.dll".
            string className = new ResourcePathFinder().ResolvePath(this, version, assemblyName);
            return new PushButtonBuilder().BuildPushButton(this, className);
        }
    }
}
