using System.Collections.Generic;
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;

/// <summary>
/// Theme-aware button that registers itself in the caller's table of theme buttons so its icons can
/// be swapped when the theme changes.
/// </summary>
internal sealed class RegisteredThemeButton : RibbonButtonBase, IThemeButton
{
    /// <summary>
    /// The dictionary is shared with the caller, so creating a second instance with the same key
    /// hashing would throw on Add.
    /// </summary>
    public RegisteredThemeButton(ref Dictionary<IThemeButton, RibbonItem> themeButtons)
    {
        // The ribbon item is not known yet, so the entry starts as null and has to be filled in
        // once the button is placed on the ribbon.
        themeButtons.Add(this, null);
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
    /// Any theme other than Light gets the dark icon pair.
    /// </summary>
    public void UpdateIcon(UITheme theme)
    {
        if (theme == UITheme.Light)
        {
            SmallIcon = ResourceImages.ResourceImage067();
            LargeIcon = ResourceImages.ResourceImage068();
            return;
        }
        SmallIcon = ResourceImages.ResourceImage069();
        LargeIcon = ResourceImages.ResourceImage070();
    }

    public override string AssemblyName
    {
        get { return StringDecoder.Decode(1483168793); }
    }

    public override string RevitButtonToolTip
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483180893)); }
    }

    public override string RevitButtonName
    {
        get { return StringDecoder.Decode(1483180865); }
    }

    public override string ClassName
    {
        get { return StringDecoder.Decode(1483180926); }
    }

    public override string GuideID
    {
        get { return string.Empty; }
    }

    public override ContextualHelp ContextualHelp
    {
        get { return new ContextualHelp(ContextualHelpType.Url, StringDecoder.Decode(1483201826)); }
    }

    public override string ToolTipText
    {
        get { return string.Empty; }
    }

    public override string LongDescriptionText
    {
        get { return string.Empty; }
    }

    public override BitmapImage PreviewImage
    {
        get { return null; }
    }

    public override string FolderName
    {
        get { return string.Empty; }
    }

    public override PushButtonData CreateButton(string version = "", string assemblyName = "Environment.dll")
    {
        // The version is ignored, and the decoded title is passed as the name to replace, so the
        // resolver swaps the title for itself.
        string path = new AssemblyLocationResolver().ResolvePath(this, string.Empty, StringDecoder.Decode(1483168793));
        return new PushButtonBuilder().BuildPushButton(this, path);
    }
}
