using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;

/// <summary>
/// Theme-aware button whose command is looked up through the install directory resolver with its
/// own folder name.
/// </summary>
internal sealed class ThemedCommandButton2 : RibbonButtonBase, IThemeButton
{
    public ThemedCommandButton2()
    {
        // Icons are set from the current theme at once, so Image and LargeImage are never null
        // when the button data is built.
        UpdateIcon(UIThemeManager.CurrentTheme);
    }

    public override BitmapImage SmallImage
    {
        get { return SmallIcon; }
    }

    public override BitmapImage LargeImage
    {
        get { return LargeIcon; }
    }

    public BitmapImage SmallIcon { get; set; }

    public BitmapImage LargeIcon { get; set; }

    /// <summary>
    /// Any theme other than Light gets the dark icon pair; callers must refresh the ribbon item to
    /// show the change.
    /// </summary>
    public void UpdateIcon(UITheme theme)
    {
        if (theme == UITheme.Light)
        {
            SmallIcon = ResourceImages.ResourceImage031();
            LargeIcon = ResourceImages.ResourceImage032();
            return;
        }
        SmallIcon = ResourceImages.ResourceImage029();
        LargeIcon = ResourceImages.ResourceImage030();
    }

    public override string AssemblyName
    {
        get { return StringDecoder.Decode(1483190847); }
    }

    public override string RevitButtonToolTip
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483185420)); }
    }

    public override string RevitButtonName
    {
        get { return StringDecoder.Decode(1483190819); }
    }

    public override string ClassName
    {
        get { return StringDecoder.Decode(1483191251); }
    }

    public override string GuideID
    {
        get { return string.Empty; }
    }

    public override ContextualHelp ContextualHelp
    {
        get { return new ContextualHelp(ContextualHelpType.Url, StringDecoder.Decode(1483191277)); }
    }

    public override string ToolTipText
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483191221)); }
    }

    public override string LongDescriptionText
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483191122)); }
    }

    public override BitmapImage PreviewImage
    {
        get { return null; }
    }

    public override string FolderName
    {
        get { return StringDecoder.Decode(1483209870); }
    }

    public override PushButtonData CreateButton(string version = "", string assemblyName = "Environment.dll")
    {
        // Unlike the other theme buttons, the version and assembly name are passed on here.
        string path = new InstallDirectoryResolver().ResolvePath(this, version, assemblyName);
        return new PushButtonBuilder().BuildPushButton(this, path);
    }
}
