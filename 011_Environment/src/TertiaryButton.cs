/*
 * Describes a ribbon push button with fixed resource icons and a non-empty FolderName. Its tooltip
 * and description texts are translated on every read. CreateButton forwards the caller's
 * configuration and assemblyName to ResourcePathFinder, so the resolved path can depend on both.
 * It then builds the button data with PushButtonBuilder.
 */
using Autodesk.Revit.UI;
using System.Windows.Media.Imaging;
using Environment;

internal sealed class TertiaryButton : RibbonButtonBase
{
    public TertiaryButton()
    {
    }

    public override BitmapImage SmallImage
    {
        get
        {
            return ResourceImages.ResourceImage266();
        }
    }

    public override BitmapImage LargeImage
    {
        get
        {
            return ResourceImages.ResourceImage267();
        }
    }

    public override string AssemblyName
    {
        get
        {
            return StringDecoder.jb(1483178700);
        }
    }

    public override string RevitButtonToolTip
    {
        get
        {
            // Translated on each read, so the text tracks whatever translator TranslationHelper
            // returns at that time.
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483178720));
        }
    }

    public override string RevitButtonName
    {
        get
        {
            return StringDecoder.jb(1483178629);
        }
    }

    public override string ClassName
    {
        get
        {
            return StringDecoder.jb(1483178659);
        }
    }

    public override string GuideID
    {
        get
        {
            return string.Empty;
        }
    }

    public override ContextualHelp ContextualHelp
    {
        get
        {
            return new ContextualHelp(ContextualHelpType.ChmFile, StringDecoder.jb(1483178619));
        }
    }

    public override string ToolTipText
    {
        get
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483178501));
        }
    }

    public override string LongDescriptionText
    {
        get
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483178961));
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
    /// Unlike the buttons resolved through AssemblyLocationResolver, this one returns a non-empty
    /// folder name from StringDecoder.jb.
    /// </summary>
    public override string FolderName
    {
        get
        {
            return StringDecoder.jb(1483210094);
        }
    }

    /// <summary>
    /// Both parameters are passed through unchanged, so the caller's configuration and assembly
    /// name shape the resolved path.
    /// </summary>
    public override PushButtonData CreateButton(string configuration = "", string assemblyName = "Environment.dll")
    {
        string assemblyPath = new ResourcePathFinder().ResolvePath(this, configuration, assemblyName);
        return new PushButtonBuilder().BuildPushButton(this, assemblyPath);
    }
}
