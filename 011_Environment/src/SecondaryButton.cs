/*
 * Describes a fixed ribbon push button. Names, class and help file come from StringDecoder.jb
 * values, tooltip and description texts are translated on every read, and both icons are fixed
 * resource images whatever the theme. CreateButton resolves an assembly path through
 * AssemblyLocationResolver and builds the button data with PushButtonBuilder.
 */
using Autodesk.Revit.UI;
using System.Windows.Media.Imaging;
using Environment;

internal sealed class SecondaryButton : RibbonButtonBase
{
    public SecondaryButton()
    {
    }

    public override string AssemblyName
    {
        get
        {
            return StringDecoder.jb(1483182344);
        }
    }

    /// <summary>
    /// The translator is fetched on every read, so the text follows whatever TranslationHelper
    /// returns at that moment.
    /// </summary>
    public override string RevitButtonToolTip
    {
        get
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483182393));
        }
    }

    public override string RevitButtonName
    {
        get
        {
            return StringDecoder.jb(1483182368);
        }
    }

    public override string ClassName
    {
        get
        {
            return StringDecoder.jb(1483181777);
        }
    }

    public override string GuideID
    {
        get
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// A fresh call to the resource accessor on each read, and no theme is consulted.
    /// </summary>
    public override BitmapImage SmallImage
    {
        get
        {
            return ResourceImages.ResourceImage119();
        }
    }

    public override BitmapImage LargeImage
    {
        get
        {
            return ResourceImages.ResourceImage120();
        }
    }

    public override ContextualHelp ContextualHelp
    {
        get
        {
            return new ContextualHelp(ContextualHelpType.ChmFile, StringDecoder.jb(1483181809));
        }
    }

    public override string ToolTipText
    {
        get
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483181755));
        }
    }

    public override string LongDescriptionText
    {
        get
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483181657));
        }
    }

    /// <summary>
    /// No preview image is offered for this button.
    /// </summary>
    public override BitmapImage PreviewImage
    {
        get
        {
            return null;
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
