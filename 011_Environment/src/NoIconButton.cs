/*
 * Defines a ribbon push button from fixed property values: names, a small and a large image, a URL
 * help entry and translated texts. It has no preview image and an empty FolderName. Like
 * HelpIconButton, it ignores CreateButton's arguments and resolves its path through
 * AssemblyLocationResolver with a fixed file name.
 */
using System;
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;
using Microsoft.VisualBasic.CompilerServices;
using Process = System.Diagnostics.Process;

internal sealed class NoIconButton : RibbonButtonBase
{
    public NoIconButton()
    {
    }

    public override string AssemblyName
    {
        get
        {
            return StringDecoder.jb(1483194815);
        }
    }

    public override string RevitButtonToolTip
    {
        get
        {
            // The tooltip is translated on every read rather than cached.
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483194715));
        }
    }

    public override string RevitButtonName
    {
        get { return StringDecoder.jb(1483194744); }
    }

    public override string ClassName
    {
        get { return StringDecoder.jb(1483194734); }
    }

    public override string GuideID
    {
        get { return string.Empty; }
    }

    public override BitmapImage SmallImage
    {
        get
        {
            // Both a small and a large image are supplied, from two consecutive ResourceImages
            // entries.
            return ResourceImages.ResourceImage013();
        }
    }

    public override BitmapImage LargeImage
    {
        get
        {
            return ResourceImages.ResourceImage014();
        }
    }

    public override ContextualHelp ContextualHelp
    {
        get
        {
            return new(ContextualHelpType.Url, StringDecoder.jb(1483194679));
        }
    }

    public override string ToolTipText
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483210473)); }
    }

    public override string LongDescriptionText
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483210381)); }
    }

    public override BitmapImage PreviewImage
    {
        // Returning null means the builder gets no preview image for this button.
        get { return null; }
    }

    public override string FolderName
    {
        get { return string.Empty; }
    }

    public override PushButtonData CreateButton(string version = "", string assemblyFileName = "Environment.dll")
    {
        // An empty version and a fixed file name are always used, so the method's own parameters
        // have no effect on the path.
        var path = new AssemblyLocationResolver().ResolvePath(this, string.Empty, StringDecoder.jb(1483168793));
        return new PushButtonBuilder().BuildPushButton(this, path);
    }
}
