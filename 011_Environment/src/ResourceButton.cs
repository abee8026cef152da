using System;
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;
using Microsoft.VisualBasic.CompilerServices;
using Process = System.Diagnostics.Process;

/// <summary>
/// Button resolved through ResourcePathFinder under its own folder, using the version passed in.
/// </summary>
internal sealed class ResourceButton : RibbonButtonBase
{
    public ResourceButton()
    {
    }

    public string GetResourceName()
    {
        return StringDecoder.jb(1483200287);
    }

    public string GetTooltipText()
    {
        return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483200317));
    }

    public string RevitButtonName
    {
        get { return StringDecoder.jb(1483200294); }
    }

    public string ClassName
    {
        get { return StringDecoder.jb(1483199688); }
    }

    public string AvailabilityClassName
    {
        get { return string.Empty; }
    }

    public BitmapImage GetSmallImage()
    {
        return ResourceImages.ResourceImage137();
    }

    public BitmapImage GetLargeImage()
    {
        return ResourceImages.ResourceImage138();
    }

    public ContextualHelp GetContextualHelp()
    {
        return new(ContextualHelpType.Url, StringDecoder.jb(1483201304));
    }

    public string ToolTipText
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483199717)); }
    }

    public string LongDescriptionText
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483199621)); }
    }

    public BitmapImage PreviewImage
    {
        get { return null; }
    }

    public string FolderName
    {
        get { return StringDecoder.jb(1483199577); }
    }

    /// <summary>
    /// The version is passed through unchanged; an empty version matches no named folder and falls
    /// back to the last subfolder.
    /// </summary>
    public PushButtonData CreateButton(string version = "", string assemblyFileName = "Environment.dll")
    {
        var path = ((PathResolverBase)new ResourcePathFinder()).ResolvePath(this, version, assemblyFileName);
        return new PushButtonBuilder().BuildPushButton(this, path);
    }
}
