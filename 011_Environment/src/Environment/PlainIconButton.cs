/*
 * Describes one Revit ribbon push button whose icons are the same in every UI theme. Each property
 * returns a fixed value from StringDecoder.jb or ResourceImages. The tooltip, tooltip text and
 * long description are passed through the translator each time they are read. CreateButton gets
 * the command location from AssemblyLocationResolver and passes that string, together with this
 * object, to PushButtonBuilder to produce the PushButtonData.
 */
using System;
using System.Runtime.CompilerServices;
using Autodesk.Revit.UI;

namespace Environment
{
    internal sealed class PlainIconButton : RibbonButtonBase
    {
        [SpecialName]
        public override string AssemblyName
        {
            get
            {
                return StringDecoder.jb(1483189938);
            }
        }

        [SpecialName]
        public override string RevitButtonToolTip
        {
            get
            {
                // The translator is fetched and asked again on every read, and this class caches
                // nothing, so two reads can differ if the translator's state changes between them.
                return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483186130));
            }
        }

        [SpecialName]
        public override string RevitButtonName
        {
            get
            {
                return StringDecoder.jb(1483189851);
            }
        }

        [SpecialName]
        public override string ClassName
        {
            get
            {
                return StringDecoder.jb(1483189838);
            }
        }

        [SpecialName]
        public override string GuideID
        {
            get
            {
                // An empty string rather than null, so callers that read GuideID or FolderName
                // always get a non-null string from this class.
                return string.Empty;
            }
        }

        [SpecialName]
        public override System.Windows.Media.Imaging.BitmapImage SmallImage
        {
            get
            {
                // The small and large icons come from fixed resources and do not change with the
                // UI theme, because this class does not implement the icon update that the
                // theme-aware buttons use.
                return ResourceImages.ResourceImage033();
            }
        }

        [SpecialName]
        public override System.Windows.Media.Imaging.BitmapImage LargeImage
        {
            get
            {
                return ResourceImages.ResourceImage034();
            }
        }

        [SpecialName]
        public override ContextualHelp ContextualHelp
        {
            get
            {
                // A new ContextualHelp of type ChmFile is built on each read, with its help path
                // taken from StringDecoder.jb.
                return new ContextualHelp(ContextualHelpType.ChmFile, StringDecoder.jb(1483189858));
            }
        }

        [SpecialName]
        public override string ToolTipText
        {
            get
            {
                return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483189807));
            }
        }

        [SpecialName]
        public override string LongDescriptionText
        {
            get
            {
                return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483190223));
            }
        }

        [SpecialName]
        public override System.Windows.Media.Imaging.BitmapImage PreviewImage
        {
            get
            {
                // No preview image is offered, so callers receive null and must handle it.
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
            // Neither the version nor the assemblyName argument is used here. The resolver always
            // receives an empty version and the StringDecoder.jb(1483168793) value, so a caller
            // passing "2024" gets the same call to the resolver as one passing nothing.
            string className = new AssemblyLocationResolver().ResolvePath(this, string.Empty, StringDecoder.jb(1483168793));
            // The resolved string goes in as the className argument next to this object, whose
            // properties carry the remaining button details.
            return new PushButtonBuilder().BuildPushButton(this, className);
        }
    }
}
