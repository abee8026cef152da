/*
 * Describes a ribbon push button whose small and large icons depend on the Revit UI theme, through
 * IThemeButton. The constructor applies the current theme. SmallImage and LargeImage return the
 * icons that UpdateIcon last stored. Tooltip text, long description, guide ID and folder are
 * empty, and there is no preview image. CreateButton ignores its arguments, resolves the command
 * location through AssemblyLocationResolver, and passes that string with this object to
 * PushButtonBuilder.
 */
using System;
using System.Runtime.CompilerServices;
using Autodesk.Revit.UI;
using System.Windows.Media.Imaging;

namespace Environment
{
    internal sealed class ThemeIconButtonOne : RibbonButtonBase, IThemeButton
    {
        /// <summary>
        /// This field and _LargeIcon are the only state in the class. UpdateIcon writes both
        /// together, and the image properties read them.
        /// </summary>
        private BitmapImage _SmallIcon;

        private BitmapImage _LargeIcon;

        public ThemeIconButtonOne()
        {
            // This call fills both icon fields immediately, so no image property returns null
            // after construction unless a setter later assigns null.
            UpdateIcon(UIThemeManager.CurrentTheme);
        }

        [SpecialName]
        public override BitmapImage SmallImage
        {
            get
            {
                // No copy is stored: this returns the current field, so a later theme update is
                // reflected here.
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
            // Public setters let other code assign icons directly, bypassing the theme choice.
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
            // Light selects 075/076, and every other UITheme value selects 077/078.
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
        public override string AssemblyName
        {
            get
            {
                // This is the same StringDecoder.jb(1483168793) value used as the assembly
                // argument throughout these buttons.
                return StringDecoder.jb(1483168793);
            }
        }

        [SpecialName]
        public override string RevitButtonToolTip
        {
            get
            {
                // Translated on each read, although ToolTipText and LongDescriptionText below are
                // plain empty strings.
                return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483188015));
            }
        }

        [SpecialName]
        public override string RevitButtonName
        {
            get
            {
                return StringDecoder.jb(1483187413);
            }
        }

        [SpecialName]
        public override string ClassName
        {
            get
            {
                return StringDecoder.jb(1483187396);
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
                // Shares its CHM help argument with ThemeIconButtonFive and creates a new
                // ContextualHelp on every read.
                return new ContextualHelp(ContextualHelpType.ChmFile, StringDecoder.jb(1483201826));
            }
        }

        [SpecialName]
        public override string ToolTipText
        {
            get
            {
                // An empty string, not null, as is the long description.
                return string.Empty;
            }
        }

        [SpecialName]
        public override string LongDescriptionText
        {
            get
            {
                return string.Empty;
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
                return string.Empty;
            }
        }

        public override PushButtonData CreateButton(string version = "", string assemblyName = "Environment.dll")
        {
            // The caller's version and assemblyName are dropped. The resolver gets an empty
            // version and the fixed assembly value on every call.
            string className = new AssemblyLocationResolver().ResolvePath(this, string.Empty, StringDecoder.jb(1483168793));
            return new PushButtonBuilder().BuildPushButton(this, className);
        }
    }
}
