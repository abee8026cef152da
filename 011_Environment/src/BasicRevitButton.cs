/*
 * Supplies the settings for a Revit ribbon push button whose icons do not depend on the UI theme.
 * It keeps no state. Each image property loads its resource again on every read, and the tooltip
 * and description texts are run through the current translator each time they are read.
 * CreateButton resolves a resource path for this instance and passes the instance and that path to
 * PushButtonBuilder.
 */
using Autodesk.Revit.UI;
using Environment;
using System.Windows.Media.Imaging;

internal sealed class BasicRevitButton : RibbonButtonBase
{
    /// <summary>
    /// Does nothing because there are no icon fields to fill. SmallImage and LargeImage fetch their
    /// images on demand.
    /// </summary>
    public BasicRevitButton()
    {
    }

    public override string AssemblyName
    {
        get
        {
            return StringDecoder.jb(1483181484);
        }
    }

    public override string RevitButtonToolTip
    {
        get
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483181393));
        }
    }

    public override string RevitButtonName
    {
        get
        {
            // Calls StringDecoder.jb with the same constant as FolderName, so the two properties
            // yield the same string.
            return StringDecoder.jb(1483181436);
        }
    }

    public override string ClassName
    {
        get
        {
            return StringDecoder.jb(1483181421);
        }
    }

    public override string GuideID
    {
        get
        {
            // An empty string rather than null is returned for this button.
            return string.Empty;
        }
    }

    public override BitmapImage SmallImage
    {
        get
        {
            return ResourceImages.ResourceImage121();
        }
    }

    public override BitmapImage LargeImage
    {
        get
        {
            return ResourceImages.ResourceImage122();
        }
    }

    public override ContextualHelp ContextualHelp
    {
        get
        {
            return new ContextualHelp(ContextualHelpType.Url, StringDecoder.jb(1483181369));
        }
    }

    public override string ToolTipText
    {
        get
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483180743));
        }
    }

    public override string LongDescriptionText
    {
        get
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483180697));
        }
    }

    public override BitmapImage PreviewImage
    {
        get
        {
            // No preview image is supplied for this button.
            return null;
        }
    }

    public override string FolderName
    {
        get
        {
            return StringDecoder.jb(1483181436);
        }
    }

    public override PushButtonData CreateButton(string version = "", string assemblyName = "Environment.dll")
    {
        // The version argument is passed through uncapped, just as in AlternateThemedRevitButton.
        string buttonPath = new ResourcePathFinder().ResolvePath(this, version, assemblyName);
        return new PushButtonBuilder().BuildPushButton(this, buttonPath);
    }
}
