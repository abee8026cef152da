/*
 * Defines a ribbon push button whose properties give fixed names, images, a help URL and
 * translated texts. Its non-empty FolderName points ResourcePathFinder to the subfolder that holds
 * its file. CreateButton passes the Revit version and assembly file name on to that finder, and
 * the builder combines the resulting path with these properties.
 */
using System;
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;
using Microsoft.VisualBasic.CompilerServices;
using Process = System.Diagnostics.Process;

internal sealed class ResourceButton : RibbonButtonBase
{
    public ResourceButton()
    {
    }

    public override string AssemblyName
    {
        get
        {
            return StringDecoder.jb(1483200287);
        }
    }

    public override string RevitButtonToolTip
    {
        get
        {
            // Translated fresh on each read, like the other text properties.
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483200317));
        }
    }

    public override string RevitButtonName
    {
        get { return StringDecoder.jb(1483200294); }
    }

    public override string ClassName
    {
        get { return StringDecoder.jb(1483199688); }
    }

    public override string GuideID
    {
        get { return string.Empty; }
    }

    public override BitmapImage SmallImage
    {
        get
        {
            return ResourceImages.ResourceImage137();
        }
    }

    public override BitmapImage LargeImage
    {
        get
        {
            return ResourceImages.ResourceImage138();
        }
    }

    public override ContextualHelp ContextualHelp
    {
        get
        {
            // The help URL is built from the same fixed argument that ThemeAwareButtonB and
            // VersionedButton use, so all three share one help target.
            return new(ContextualHelpType.Url, StringDecoder.jb(1483201304));
        }
    }

    public override string ToolTipText
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483199717)); }
    }

    public override string LongDescriptionText
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483199621)); }
    }

    public override BitmapImage PreviewImage
    {
        // No preview image is given.
        get { return null; }
    }

    public override string FolderName
    {
        // This folder name decides where ResourcePathFinder searches for the button's file.
        get { return StringDecoder.jb(1483199577); }
    }

    public override PushButtonData CreateButton(string version = "", string assemblyFileName = "Environment.dll")
    {
        // The finder returns either the full path of a matching file or, when the folder is
        // missing, AssemblyName unchanged.
        var path = new ResourcePathFinder().ResolvePath(this, version, assemblyFileName);
        return new PushButtonBuilder().BuildPushButton(this, path);
    }
}
