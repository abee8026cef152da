/*
 * Describes a ribbon push button whose small and large icons stay fixed regardless of the UI
 * theme. The tooltip, tooltip text and long description are translated at the moment they are
 * read, and contextual help points at a CHM file. CreateButton ignores its arguments, resolves the
 * command location through AssemblyLocationResolver, and gives that string with this object to
 * PushButtonBuilder.
 */
using System;
using System.Runtime.CompilerServices;
using Autodesk.Revit.UI;

namespace Environment
{
    internal sealed class PlainIconButtonTwo : RibbonButtonBase
    {
        [SpecialName]
        public override string AssemblyName
        {
            get
            {
                return StringDecoder.jb(1483193223);
            }
        }

        [SpecialName]
        public override string RevitButtonToolTip
        {
            get
            {
                // Looked up in the translator on every read, with no caching in this class.
                return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483193252));
            }
        }

        [SpecialName]
        public override string RevitButtonName
        {
            get
            {
                return StringDecoder.jb(1483193156);
            }
        }

        [SpecialName]
        public override string ClassName
        {
            get
            {
                return StringDecoder.jb(1483193197);
            }
        }

        [SpecialName]
        public override string GuideID
        {
            get
            {
                // An empty, non-null guide ID. FolderName below is empty in the same way.
                return string.Empty;
            }
        }

        [SpecialName]
        public override System.Windows.Media.Imaging.BitmapImage SmallImage
        {
            get
            {
                // This is a fixed icon pair with no light or dark variant, unlike the buttons that
                // implement IThemeButton.
                return ResourceImages.ResourceImage125();
            }
        }

        [SpecialName]
        public override System.Windows.Media.Imaging.BitmapImage LargeImage
        {
            get
            {
                return ResourceImages.ResourceImage126();
            }
        }

        [SpecialName]
        public override ContextualHelp ContextualHelp
        {
            get
            {
                // A fresh ContextualHelp of type ChmFile is created for each read, using the path
                // returned by StringDecoder.jb.
                return new ContextualHelp(ContextualHelpType.ChmFile, StringDecoder.jb(1483193143));
            }
        }

        [SpecialName]
        public override string ToolTipText
        {
            get
            {
                return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483192553));
            }
        }

        [SpecialName]
        public override string LongDescriptionText
        {
            get
            {
                return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483192448));
            }
        }

        [SpecialName]
        public override System.Windows.Media.Imaging.BitmapImage PreviewImage
        {
            get
            {
                // Null means no preview image for this button.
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
            // The version and assemblyName arguments are discarded. The resolver always gets an
            // empty version and the StringDecoder.jb(1483168793) value, whatever the caller
            // passed.
            string className = new AssemblyLocationResolver().ResolvePath(this, string.Empty, StringDecoder.jb(1483168793));
            // The resolved location becomes the className argument, and this object supplies the
            // remaining button properties.
            return new PushButtonBuilder().BuildPushButton(this, className);
        }
    }
}
