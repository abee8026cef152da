/*
 * Describes a theme-aware ribbon push button. Its icons are chosen by UpdateIcon, first with the
 * current UI theme in the constructor, and SmallImage and LargeImage read them back. The tooltip,
 * tooltip text and long description are translated when read. Unlike the empty-folder buttons, it
 * has a folder name, and CreateButton passes the caller's version and assembly name to
 * ResourcePathFinder before giving the result and this object to PushButtonBuilder.
 */
using System;
using System.Runtime.CompilerServices;
using Autodesk.Revit.UI;
using System.Windows.Media.Imaging;

namespace Environment
{
    internal sealed class ThemeIconButtonFour : RibbonButtonBase, IThemeButton
    {
        /// <summary>
        /// These backing fields hold the icon pair most recently chosen by UpdateIcon or assigned
        /// through the public setters.
        /// </summary>
        private BitmapImage _SmallIcon;

        private BitmapImage _LargeIcon;

        public ThemeIconButtonFour()
        {
            // This call sets both icons before any other member runs, so SmallImage and LargeImage
            // have values for the current theme from the start.
            UpdateIcon(UIThemeManager.CurrentTheme);
        }

        [SpecialName]
        public override BitmapImage SmallImage
        {
            get
            {
                // Reads the field each time, so the image reflects the last UpdateIcon call.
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
            // Public setters allow icons to be replaced directly, outside UpdateIcon.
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
            // Light picks the 223/224 pair and any other theme picks 221/222, so in this class the
            // light icons carry the higher resource numbers.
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
        public override string AssemblyName
        {
            get
            {
                return StringDecoder.jb(1483189110);
            }
        }

        [SpecialName]
        public override string RevitButtonToolTip
        {
            get
            {
                return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483189008));
            }
        }

        [SpecialName]
        public override string RevitButtonName
        {
            get
            {
                return StringDecoder.jb(1483189042);
            }
        }

        [SpecialName]
        public override string ClassName
        {
            get
            {
                // ClassName and GuideID use the same StringDecoder.jb argument, so both return the
                // same string.
                return StringDecoder.jb(1483188447);
            }
        }

        [SpecialName]
        public override string GuideID
        {
            get
            {
                return StringDecoder.jb(1483188447);
            }
        }

        [SpecialName]
        public override ContextualHelp ContextualHelp
        {
            get
            {
                // A new ContextualHelp of type ChmFile is created on every read.
                return new ContextualHelp(ContextualHelpType.ChmFile, StringDecoder.jb(1483199120));
            }
        }

        [SpecialName]
        public override string ToolTipText
        {
            get
            {
                return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483188477));
            }
        }

        [SpecialName]
        public override string LongDescriptionText
        {
            get
            {
                return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483188374));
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
                // A non-empty folder name, unlike the buttons that resolve their location with
                // AssemblyLocationResolver.
                return StringDecoder.jb(1483199010);
            }
        }

        public override PushButtonData CreateButton(string version = "", string assemblyName = "Environment.dll")
        {
            // Both arguments are passed through. If a caller omits them, ResourcePathFinder
            // receives an empty version and "Environment.dll".
            string className = new ResourcePathFinder().ResolvePath(this, version, assemblyName);
            return new PushButtonBuilder().BuildPushButton(this, className);
        }
    }
}
