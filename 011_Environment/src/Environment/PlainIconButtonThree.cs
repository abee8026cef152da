/*
 * Describes a ribbon push button with theme-independent icons, translated tooltip and description
 * text, and CHM contextual help. RibbonPanelBuilder creates its PushButtonData with an empty
 * version, but puts it on the panel only for Revit versions 2024 and later. CreateButton resolves
 * the command location through AssemblyLocationResolver and hands that string with this object to
 * PushButtonBuilder.
 */
using System;
using System.Runtime.CompilerServices;
using Autodesk.Revit.UI;

namespace Environment
{
    internal sealed class PlainIconButtonThree : RibbonButtonBase
    {
        [SpecialName]
        public override string AssemblyName
        {
            get
            {
                return StringDecoder.jb(1483182977);
            }
        }

        [SpecialName]
        public override string RevitButtonToolTip
        {
            get
            {
                // The translator is looked up on each read, so this text is produced fresh every
                // time rather than stored on the instance.
                return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483183013));
            }
        }

        [SpecialName]
        public override string RevitButtonName
        {
            get
            {
                return StringDecoder.jb(1483182972);
            }
        }

        [SpecialName]
        public override string ClassName
        {
            get
            {
                return StringDecoder.jb(1483182876);
            }
        }

        [SpecialName]
        public override string GuideID
        {
            get
            {
                // An empty guide ID, like FolderName below; both are empty strings, not null.
                return string.Empty;
            }
        }

        [SpecialName]
        public override System.Windows.Media.Imaging.BitmapImage SmallImage
        {
            get
            {
                // The same resource pair is returned in light and dark themes alike, since there
                // is no theme update for this button.
                return ResourceImages.ResourceImage143();
            }
        }

        [SpecialName]
        public override System.Windows.Media.Imaging.BitmapImage LargeImage
        {
            get
            {
                return ResourceImages.ResourceImage144();
            }
        }

        [SpecialName]
        public override ContextualHelp ContextualHelp
        {
            get
            {
                // Each read creates a new ContextualHelp that points at a CHM help file named by
                // StringDecoder.jb.
                return new ContextualHelp(ContextualHelpType.ChmFile, StringDecoder.jb(1483182291));
            }
        }

        [SpecialName]
        public override string ToolTipText
        {
            get
            {
                return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483182232));
            }
        }

        [SpecialName]
        public override string LongDescriptionText
        {
            get
            {
                return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483182262));
            }
        }

        [SpecialName]
        public override System.Windows.Media.Imaging.BitmapImage PreviewImage
        {
            get
            {
                // Returns null, so this button has no preview image.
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
            // Both parameters are left unused. RibbonPanelBuilder passes string.Empty as the
            // version, and this method would pass an empty version to the resolver anyway.
            string className = new AssemblyLocationResolver().ResolvePath(this, string.Empty, StringDecoder.jb(1483168793));
            // The builder receives the resolved location and this object, from which it can read
            // the name, text and icon properties above.
            return new PushButtonBuilder().BuildPushButton(this, className);
        }
    }
}
