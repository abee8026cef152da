/*
 * Defines a ribbon push button with fixed names, images, a help URL and translated texts. Its file
 * is located by VersionedPathFinder, which first maps the Revit version to a shared folder name.
 * It then searches the subfolder named by FolderName next to the running assembly. The builder
 * combines the path found with these properties.
 */
using System;
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;
using Microsoft.VisualBasic.CompilerServices;
using Process = System.Diagnostics.Process;

internal sealed class VersionedButton : RibbonButtonBase
{
    public VersionedButton()
    {
    }

    public override string AssemblyName
    {
        get
        {
            return StringDecoder.jb(1483180825);
        }
    }

    public override string RevitButtonToolTip
    {
        get
        {
            // Translation happens on each read.
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483180862));
        }
    }

    public override string RevitButtonName
    {
        get { return StringDecoder.jb(1483180241); }
    }

    public override string ClassName
    {
        get { return StringDecoder.jb(1483180285); }
    }

    public override string GuideID
    {
        get { return string.Empty; }
    }

    public override BitmapImage SmallImage
    {
        get
        {
            return ResourceImages.ResourceImage147();
        }
    }

    public override BitmapImage LargeImage
    {
        get
        {
            return ResourceImages.ResourceImage148();
        }
    }

    public override ContextualHelp ContextualHelp
    {
        get
        {
            // Uses the same help URL argument as ResourceButton and ThemeAwareButtonB.
            return new(ContextualHelpType.Url, StringDecoder.jb(1483201304));
        }
    }

    public override string ToolTipText
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483180204)); }
    }

    public override string LongDescriptionText
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483180102)); }
    }

    public override BitmapImage PreviewImage
    {
        // No preview image is supplied.
        get { return null; }
    }

    public override string FolderName
    {
        // This names the folder that VersionedPathFinder searches beside the assembly.
        get { return StringDecoder.jb(1483209104); }
    }

    public override PushButtonData CreateButton(string version = "", string assemblyFileName = "Environment.dll")
    {
        // The finder may rewrite version before searching, so the folder used can differ from the
        // version passed in.
        var path = new VersionedPathFinder().ResolvePath(this, version, assemblyFileName);
        return new PushButtonBuilder().BuildPushButton(this, path);
    }
}
