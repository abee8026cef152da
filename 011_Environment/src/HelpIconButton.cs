/*
 * Defines another ribbon push button whose properties return fixed names, images and translated
 * texts for PushButtonBuilder. Unlike the buttons resolved from a subfolder, it has an empty
 * FolderName and does supply a preview image. CreateButton ignores both of its parameters and
 * resolves its path through AssemblyLocationResolver with a fixed file name.
 */
using System;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;
using Microsoft.VisualBasic.CompilerServices;
using Process = System.Diagnostics.Process;

internal sealed class HelpIconButton : RibbonButtonBase
{
    public HelpIconButton()
    {
    }

    public override string AssemblyName
    {
        get
        {
            return StringDecoder.jb(1483183471);
        }
    }

    public override string RevitButtonToolTip
    {
        get
        {
            // The tooltip is translated on each read, so it changes if the translator changes.
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483186106));
        }
    }

    public override string RevitButtonName
    {
        get { return StringDecoder.jb(1483186068); }
    }

    public override string ClassName
    {
        get { return StringDecoder.jb(1483183369); }
    }

    public override string GuideID
    {
        get { return string.Empty; }
    }

    public override BitmapImage SmallImage
    {
        get
        {
            return ResourceImages.ResourceImage189();
        }
    }

    public override BitmapImage LargeImage
    {
        get
        {
            return ResourceImages.ResourceImage190();
        }
    }

    public override ContextualHelp ContextualHelp
    {
        get
        {
            // The help entry is given as a URL type, so the string passed with it is treated as an
            // address.
            return new(ContextualHelpType.Url, StringDecoder.jb(1483183395));
        }
    }

    public override string ToolTipText
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483182818)); }
    }

    public override string LongDescriptionText
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483182726)); }
    }

    /// <summary>
    /// This button supplies a preview image, which is passed to the builder along with the other
    /// properties.
    /// </summary>
    public override BitmapImage PreviewImage
    {
        get { return ResourceImages.ResourceImage263(); }
    }

    public override string FolderName
    {
        get { return string.Empty; }
    }

    public override PushButtonData CreateButton(string version = "", string assemblyFileName = "Environment.dll")
    {
        // The version and assemblyFileName arguments are not used. The resolver always gets an
        // empty version and the same fixed name that ThemeAwareButtonA returns as its
        // AssemblyName, so callers cannot redirect this button by passing other values.
        var path = new AssemblyLocationResolver().ResolvePath(this, string.Empty, StringDecoder.jb(1483168793));
        return new PushButtonBuilder().BuildPushButton(this, path);
    }
}
