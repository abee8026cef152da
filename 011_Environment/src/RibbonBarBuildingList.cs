/*
 * Two ribbon button descriptions that supply their name, command class, images, help and
 * translated texts as properties. Each has a CreateButton that resolves an assembly path and
 * passes the button to PushButtonBuilder. BasicRibbonButton hands the caller's version and
 * application file name to ResourcePathFinder. VersionRibbonButton picks its assembly from the
 * Revit version given to its constructor, and it ignores the caller's arguments.
 */
using Autodesk.Revit.UI;
using System.Windows.Media.Imaging;
using Environment;

internal sealed class BasicRibbonButton : RibbonButtonBase
{
    public BasicRibbonButton()
    {
    }

    public override string AssemblyName
    {
        get
        {
            return StringDecoder.Decode(1483189671);
        }
    }

    public override string RevitButtonToolTip
    {
        get
        {
            // The translator is called on every read, so the text reflects whatever translation is
            // active at that moment.
            return (TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483189579)));
        }
    }

    public override string RevitButtonName
    {
        get
        {
            return StringDecoder.Decode(1483189613);
        }
    }

    public override string ClassName
    {
        get
        {
            return StringDecoder.Decode(1483189522);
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
            return (ResourceImages.ResourceImage035());
        }
    }

    public override BitmapImage LargeImage
    {
        get
        {
            return (ResourceImages.ResourceImage036());
        }
    }

    public override ContextualHelp ContextualHelp
    {
        get
        {
            // A new ContextualHelp object is created on every read.
            return (new ContextualHelp(ContextualHelpType.Url, StringDecoder.Decode(1483182291)));
        }
    }

    public override string ToolTipText
    {
        get
        {
            return (TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483189548)));
        }
    }

    public override string LongDescriptionText
    {
        get
        {
            return (TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483188938)));
        }
    }

    public override BitmapImage PreviewImage
    {
        get
        {
            // No preview image is supplied, so PushButtonBuilder passes null to SetToolTipImage.
            return (null);
        }
    }

    /// <summary>
    /// ResourcePathFinder receives this button and can read this folder name from it.
    /// </summary>
    public override string FolderName
    {
        get
        {
            return StringDecoder.Decode(1483188972);
        }
    }

    public override PushButtonData CreateButton(string sVersion = "", string sAppPath = "Environment.dll")
    {
        // The version and application file name come from the caller unchanged.
        var folderOfPackage = new ResourcePathFinder().ResolvePath(this, sVersion, sAppPath);
        return (new PushButtonBuilder().BuildPushButton(this, folderOfPackage));
    }
}

internal sealed class VersionRibbonButton : RibbonButtonBase
{
    /// <summary>
    /// Holds the Revit version given at construction. AssemblyName reads it on every access.
    /// </summary>
    private string _revitVersion;

    public VersionRibbonButton(string revitVersion)
    {
        _revitVersion = string.Empty;
        _revitVersion = revitVersion;
    }

    public override string AssemblyName
    {
        get
        {
            string assemblyName;
            // This is the same threshold constant that AssemblyPathResolver2 uses. A version equal
            // to or sorting at or above it takes this branch before any exact match is tried.
            if (string.CompareOrdinal(_revitVersion, StringDecoder.Decode(1483168855)) >= 0)
            {
                assemblyName = StringDecoder.Decode(1483193348);
            }
            else if (_revitVersion == StringDecoder.Decode(1483168860))
            {
                assemblyName = StringDecoder.Decode(1483193390);
            }
            else if (_revitVersion == StringDecoder.Decode(1483168950) || _revitVersion == StringDecoder.Decode(1483168929))
            {
                assemblyName = StringDecoder.Decode(1483193800);
            }
            else if (_revitVersion == StringDecoder.Decode(1483168955))
            {
                assemblyName = StringDecoder.Decode(1483193842);
            }
            else
            {
                // A null version also ends up here. CompareOrdinal ranks null below any string,
                // and null matches none of the equality tests.
                assemblyName = StringDecoder.Decode(1483193756);
            }
            return assemblyName;
        }
    }

    public override string RevitButtonToolTip
    {
        get
        {
            return (TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483193734)));
        }
    }

    public override string RevitButtonName
    {
        get
        {
            return StringDecoder.Decode(1483193774);
        }
    }

    public override string ClassName
    {
        get
        {
            return StringDecoder.Decode(1483193695);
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
            return (ResourceImages.ResourceImage123());
        }
    }

    public override BitmapImage LargeImage
    {
        get
        {
            return (ResourceImages.ResourceImage124());
        }
    }

    public override ContextualHelp ContextualHelp
    {
        get
        {
            return (new ContextualHelp(ContextualHelpType.Url, StringDecoder.Decode(1483193701)));
        }
    }

    public override string ToolTipText
    {
        get
        {
            return (TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483193633)));
        }
    }

    public override string LongDescriptionText
    {
        get
        {
            return (TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483193024)));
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
            // With an empty folder name, the assembly is located without a package subfolder.
            return string.Empty;
        }
    }

    public override PushButtonData CreateButton(string sVersion = "", string sAppPath = "Environment.dll")
    {
        // The caller's version and application path are ignored. The call passes an empty version
        // and the same decoded file name that ThemedPlainButton returns as its AssemblyName.
        var folderOfPackage = new AssemblyLocationResolver().ResolvePath(this, string.Empty, StringDecoder.Decode(1483168793));
        return (new PushButtonBuilder().BuildPushButton(this, folderOfPackage));
    }
}
