/*
 * Two fixed ribbon button descriptions that differ mainly in how their assembly path is found.
 * SecondaryRibbonButton resolves through InstallDirectoryResolver with the caller's version and
 * application file name. ReferenceRibbonButton resolves through AssemblyPathResolver with the same
 * arguments. In both cases the resolved path and the button go to PushButtonBuilder, which reads
 * the name, class, images, help and translated texts from the properties here.
 */
using Autodesk.Revit.UI;
using System.Windows.Media.Imaging;
using Environment;

internal sealed class SecondaryRibbonButton : RibbonButtonBase
{
    public SecondaryRibbonButton()
    {
    }

    public override string AssemblyName
    {
        get
        {
            return StringDecoder.Decode(1483184473);
        }
    }

    public override string RevitButtonToolTip
    {
        get
        {
            return (TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483184449)));
        }
    }

    public override string RevitButtonName
    {
        get
        {
            // The same decoded constant serves as both the button name and FolderName.
            return StringDecoder.Decode(1483208232);
        }
    }

    public override string ClassName
    {
        get
        {
            return StringDecoder.Decode(1483184492);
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
            return (ResourceImages.ResourceImage115());
        }
    }

    public override BitmapImage LargeImage
    {
        get
        {
            return (ResourceImages.ResourceImage116());
        }
    }

    public override ContextualHelp ContextualHelp
    {
        get
        {
            return (new ContextualHelp(ContextualHelpType.Url, StringDecoder.Decode(1483184433)));
        }
    }

    public override string ToolTipText
    {
        get
        {
            return (TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483183858)));
        }
    }

    public override string LongDescriptionText
    {
        get
        {
            return (TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483183764)));
        }
    }

    public override BitmapImage PreviewImage
    {
        get
        {
            return (null);
        }
    }

    public override string FolderName
    {
        get
        {
            // Uses the same constant as RevitButtonName, so the package folder searched carries
            // the button's name.
            return StringDecoder.Decode(1483208232);
        }
    }

    public override PushButtonData CreateButton(string sVersion = "", string sAppPath = "Environment.dll")
    {
        // The caller's arguments are passed through unchanged.
        var folderOfPackage = new InstallDirectoryResolver().ResolvePath(this, sVersion, sAppPath);
        return (new PushButtonBuilder().BuildPushButton(this, folderOfPackage));
    }
}

internal sealed class ReferenceRibbonButton : RibbonButtonBase
{
    public ReferenceRibbonButton()
    {
    }

    public override string AssemblyName
    {
        get
        {
            return StringDecoder.Decode(1483182200);
        }
    }

    public override string RevitButtonToolTip
    {
        get
        {
            return (TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483185088)));
        }
    }

    public override string RevitButtonName
    {
        get
        {
            return StringDecoder.Decode(1483182104);
        }
    }

    public override string ClassName
    {
        get
        {
            return StringDecoder.Decode(1483182090);
        }
    }

    public override string GuideID
    {
        get
        {
            // Returns the same constant as ClassName. PushButtonBuilder therefore sets the command
            // class as the availability class as well.
            return StringDecoder.Decode(1483182090);
        }
    }

    public override BitmapImage SmallImage
    {
        get
        {
            return (ResourceImages.ResourceImage233());
        }
    }

    public override BitmapImage LargeImage
    {
        get
        {
            return (ResourceImages.ResourceImage234());
        }
    }

    public override ContextualHelp ContextualHelp
    {
        get
        {
            return (new ContextualHelp(ContextualHelpType.Url, StringDecoder.Decode(1483182126)));
        }
    }

    public override string ToolTipText
    {
        get
        {
            // The translator is called on each read, so the text follows the active translation.
            return (TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483182569)));
        }
    }

    public override string LongDescriptionText
    {
        get
        {
            return (TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483182473)));
        }
    }

    public override BitmapImage PreviewImage
    {
        get
        {
            return (null);
        }
    }

    public override string FolderName
    {
        get
        {
            return StringDecoder.Decode(1483209933);
        }
    }

    public override PushButtonData CreateButton(string sVersion = "", string sAppPath = "Environment.dll")
    {
        // This uses AssemblyPathResolver, not AssemblyPathResolver2, with the caller's version and
        // application file name.
        var folderOfPackage = new AssemblyPathResolver().ResolvePath(this, sVersion, sAppPath);
        return (new PushButtonBuilder().BuildPushButton(this, folderOfPackage));
    }
}
