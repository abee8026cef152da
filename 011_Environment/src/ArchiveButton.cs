using System;
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;
using Microsoft.VisualBasic.CompilerServices;
using Process = System.Diagnostics.Process;

/// <summary>
/// Archive button with fixed icons, resolved by ResourcePathFinder.
/// </summary>
internal sealed class ArchiveButton : RibbonButtonBase
{
    public ArchiveButton()
    {
    }

    public string GetResourceName()
    {
        return StringDecoder.jb(1483200948);
    }

    public string GetTooltipText()
    {
        return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483191155));
    }

    public string RevitButtonName
    {
        get { return StringDecoder.jb(1483191070); }
    }

    public string ClassName
    {
        get { return StringDecoder.jb(1483191055); }
    }

    public string AvailabilityClassName
    {
        get { return string.Empty; }
    }

    public BitmapImage GetSmallImage()
    {
        return ResourceImages.ResourceImage187();
    }

    public BitmapImage GetLargeImage()
    {
        return ResourceImages.ResourceImage188();
    }

    /// <summary>
    /// This help link differs from the one shared by several other buttons.
    /// </summary>
    public ContextualHelp GetContextualHelp()
    {
        return new(ContextualHelpType.Url, StringDecoder.jb(1483210712));
    }

    public string ToolTipText
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483190522)); }
    }

    public string LongDescriptionText
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483190428)); }
    }

    public BitmapImage PreviewImage
    {
        get { return null; }
    }

    public string FolderName
    {
        get { return StringDecoder.jb(1483200064); }
    }

    /// <summary>
    /// Same resolution as ResourceButton; the result depends on which subfolders exist under this
    /// button's folder.
    /// </summary>
    public PushButtonData CreateButton(string version = "", string assemblyFileName = "Environment.dll")
    {
        var path = ((PathResolverBase)new ResourcePathFinder()).ResolvePath(this, version, assemblyFileName);
        return new PushButtonBuilder().BuildPushButton(this, path);
    }
}
