/*
 * Describes a ribbon push button whose small and large icons follow the Revit UI theme, through
 * the IThemeButton contract. The constructor chooses icons for the current theme. SmallImage and
 * LargeImage return whatever UpdateIcon last stored. The other properties are fixed: no tooltip
 * text, long description, guide ID, folder or preview image. CreateButton resolves the command
 * location through AssemblyLocationResolver, ignoring its arguments, and passes that string with
 * this object to PushButtonBuilder.
 */
using System;
using System.Runtime.CompilerServices;
using Autodesk.Revit.UI;
using System.Windows.Media.Imaging;

namespace Environment
{
    internal sealed class ThemeIconButtonFive : RibbonButtonBase, IThemeButton
    {
        /// <summary>
        /// This field and _LargeIcon hold the current icon pair. They are written together by
        /// UpdateIcon and read through SmallIcon, LargeIcon and the image overrides.
        /// </summary>
        private BitmapImage _SmallIcon;

        private BitmapImage _LargeIcon;

        public ThemeIconButtonFive()
        {
            // This runs before any property can be read, so both icons are already set by the time
            // CreateButton is called.
            UpdateIcon(UIThemeManager.CurrentTheme);
        }

        [SpecialName]
        public override BitmapImage SmallImage
        {
            get
            {
                // Returns the field as it is now, so calling UpdateIcon later changes what this
                // property yields.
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
            // The public setter lets other code replace the icon without going through UpdateIcon.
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
            // Only UITheme.Light selects the first pair. Every other theme value goes to the else
            // branch.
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
        public override string AssemblyName
        {
            get
            {
                // This is the same StringDecoder.jb(1483168793) value that RibbonPanelBuilder and
                // the CreateButton methods pass as their assembly argument.
                return StringDecoder.jb(1483168793);
            }
        }

        [SpecialName]
        public override string RevitButtonToolTip
        {
            get
            {
                // The Revit tooltip is still translated on each read, even though ToolTipText and
                // LongDescriptionText below are empty.
                return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483198669));
            }
        }

        [SpecialName]
        public override string RevitButtonName
        {
            get
            {
                return StringDecoder.jb(1483198698);
            }
        }

        [SpecialName]
        public override string ClassName
        {
            get
            {
                return StringDecoder.jb(1483198608);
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
                // Uses the same CHM help argument as ThemeIconButtonOne, with a new ContextualHelp
                // created on every read.
                return new ContextualHelp(ContextualHelpType.ChmFile, StringDecoder.jb(1483201826));
            }
        }

        [SpecialName]
        public override string ToolTipText
        {
            get
            {
                // An empty string, not null, as is LongDescriptionText.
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
            // The version and assemblyName arguments are not used. The resolver always receives an
            // empty version and the fixed assembly value.
            string className = new AssemblyLocationResolver().ResolvePath(this, string.Empty, StringDecoder.jb(1483168793));
            return new PushButtonBuilder().BuildPushButton(this, className);
        }
    }
}
