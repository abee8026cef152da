/*
 * Describes one Revit ribbon push button. Each property override returns a fixed name, image, help
 * link or translated text for PushButtonBuilder to read. CreateButton joins these with a file path
 * that ResourcePathFinder finds in a folder named by FolderName, next to the running assembly.
 * Translated texts are looked up again each time their property is read.
 */
using System;
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;
using Microsoft.VisualBasic.CompilerServices;
using Process = System.Diagnostics.Process;

internal sealed class ArchiveButton : RibbonButtonBase
{
    public ArchiveButton()
    {
    }

    public override string AssemblyName
    {
        get
        {
            return StringDecoder.jb(1483200948);
        }
    }

    public override string RevitButtonToolTip
    {
        get
        {
            // Translation runs on every read, so the text follows whatever translator
            // TranslationHelper returns at that moment.
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483191155));
        }
    }

    public override string RevitButtonName
    {
        get { return StringDecoder.jb(1483191070); }
    }

    public override string ClassName
    {
        get { return StringDecoder.jb(1483191055); }
    }

    public override string GuideID
    {
        // An empty GuideID is returned, so whatever reads it must accept an empty value.
        get { return string.Empty; }
    }

    public override BitmapImage SmallImage
    {
        get
        {
            return ResourceImages.ResourceImage187();
        }
    }

    public override BitmapImage LargeImage
    {
        get
        {
            return ResourceImages.ResourceImage188();
        }
    }

    public override ContextualHelp ContextualHelp
    {
        get
        {
            return new(ContextualHelpType.Url, StringDecoder.jb(1483210712));
        }
    }

    public override string ToolTipText
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483190522)); }
    }

    public override string LongDescriptionText
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483190428)); }
    }

    public override BitmapImage PreviewImage
    {
        // No preview image is offered, so the builder receives null here.
        get { return null; }
    }

    public override string FolderName
    {
        get { return StringDecoder.jb(1483200064); }
    }

    public override PushButtonData CreateButton(string version = "", string assemblyFileName = "Environment.dll")
    {
        // Both arguments pass straight through. The finder removes assemblyFileName from the
        // executing assembly's location to get its directory. If that name does not occur in the
        // location, Replace changes nothing and the folder is searched for under the full file
        // path.
        var path = new ResourcePathFinder().ResolvePath(this, version, assemblyFileName);
        return new PushButtonBuilder().BuildPushButton(this, path);
    }
}
