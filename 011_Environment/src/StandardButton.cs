/*
 * Describes a fixed ribbon push button. Names, class and help file come from StringDecoder.jb
 * values, tooltip and description texts are translated on every read, and both icons and the
 * preview are fixed resource images. CreateButton resolves an assembly path with
 * AssemblyLocationResolver and passes it, with this descriptor, to PushButtonBuilder.
 */
using Autodesk.Revit.UI;
using System.Windows.Media.Imaging;
using Environment;

internal sealed class StandardButton : RibbonButtonBase
{
    public StandardButton()
    {
    }

    public override string AssemblyName
    {
        get
        {
            return StringDecoder.jb(1483183944);
        }
    }

    public override string RevitButtonToolTip
    {
        get
        {
            // Translated on each read, so the result follows whatever translator TranslationHelper
            // returns at that time.
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483185512));
        }
    }

    public override string RevitButtonName
    {
        get
        {
            return StringDecoder.jb(1483165927);
        }
    }

    public override string ClassName
    {
        get
        {
            return StringDecoder.jb(1483183977);
        }
    }

    public override string GuideID
    {
        get
        {
            return string.Empty;
        }
    }

    public override BitmapImage SmallImage
    {
        get
        {
            return ResourceImages.ResourceImage087();
        }
    }

    public override BitmapImage LargeImage
    {
        get
        {
            return ResourceImages.ResourceImage088();
        }
    }

    public override ContextualHelp ContextualHelp
    {
        get
        {
            return new ContextualHelp(ContextualHelpType.ChmFile, StringDecoder.jb(1483183317));
        }
    }

    public override string ToolTipText
    {
        get
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483183243));
        }
    }

    public override string LongDescriptionText
    {
        get
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483183270));
        }
    }

    /// <summary>
    /// Unlike buttons that return null here, this one supplies a fixed resource image as its
    /// preview.
    /// </summary>
    public override BitmapImage PreviewImage
    {
        get
        {
            return ResourceImages.ResourceImage261();
        }
    }

    /// <summary>
    /// An empty folder name, so nothing folder-specific is exposed to callers.
    /// </summary>
    public override string FolderName
    {
        get
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// configuration and assemblyName are ignored. The resolver always gets an empty configuration
    /// and the fixed value from StringDecoder.jb(1483168793).
    /// </summary>
    public override PushButtonData CreateButton(string configuration = "", string assemblyName = "Environment.dll")
    {
        string assemblyPath = new AssemblyLocationResolver().ResolvePath(this, string.Empty, StringDecoder.jb(1483168793));
        return new PushButtonBuilder().BuildPushButton(this, assemblyPath);
    }
}
