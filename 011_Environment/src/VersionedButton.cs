using System;
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;
using Microsoft.VisualBasic.CompilerServices;
using Process = System.Diagnostics.Process;

/// <summary>
/// Button whose library path is resolved through the version-mapping finder.
/// </summary>
internal sealed class VersionedButton : RibbonButtonBase
{
    public VersionedButton()
    {
    }

    public string GetResourceName()
    {
        return StringDecoder.jb(1483180825);
    }

    public string GetTooltipText()
    {
        return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483180862));
    }

    public string RevitButtonName
    {
        get { return StringDecoder.jb(1483180241); }
    }

    public string ClassName
    {
        get { return StringDecoder.jb(1483180285); }
    }

    public string AvailabilityClassName
    {
        get { return string.Empty; }
    }

    public BitmapImage GetSmallImage()
    {
        return ResourceImages.ResourceImage147();
    }

    public BitmapImage GetLargeImage()
    {
        return ResourceImages.ResourceImage148();
    }

    public ContextualHelp GetContextualHelp()
    {
        return new(ContextualHelpType.Url, StringDecoder.jb(1483201304));
    }

    public string ToolTipText
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483180204)); }
    }

    public string LongDescriptionText
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483180102)); }
    }

    public BitmapImage PreviewImage
    {
        get { return null; }
    }

    public string FolderName
    {
        get { return StringDecoder.jb(1483209104); }
    }

    /// <summary>
    /// The version goes into VersionedPathFinder, which maps it to a folder name before searching.
    /// </summary>
    public PushButtonData CreateButton(string version = "", string assemblyFileName = "Environment.dll")
    {
        var path = ((PathResolverBase)new VersionedPathFinder()).ResolvePath(this, version, assemblyFileName);
        return new PushButtonBuilder().BuildPushButton(this, path);
    }
}
