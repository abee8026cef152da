/*
 * Defines a ribbon push button from decoded names, translated tooltip and long description, fixed
 * small and large images, and a URL help link. Its folder name is the same decoded value as its
 * button name. CreateButton passes the caller's version and assembly file name to
 * ResourcePathFinder. Those arguments therefore decide which versioned subfolder supplies the file
 * handed to PushButtonBuilder.
 */
using Autodesk.Revit.UI;
using System.Windows.Media.Imaging;

sealed class StandardRibbonButton : RibbonButtonBase
{
    public override string AssemblyName => StringDecoder.Decode(1483194996);

    /// <summary>
    /// The text is translated on every read, because the property calls the translator each time.
    /// </summary>
    public override string RevitButtonToolTip => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483194910));

    public override string RevitButtonName => StringDecoder.Decode(1483194939);

    public override string ClassName => StringDecoder.Decode(1483194913);

    public override string GuideID => string.Empty;

    public override BitmapImage SmallImage => Environment.ResourceImages.ResourceImage011();

    public override BitmapImage LargeImage => Environment.ResourceImages.ResourceImage012();

    public override ContextualHelp ContextualHelp
    {
        get
        {
            return new ContextualHelp(ContextualHelpType.Url, StringDecoder.Decode(1483195343));
        }
    }

    public override string ToolTipText => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483195272));

    public override string LongDescriptionText => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483195308));

    public override BitmapImage PreviewImage => null;

    /// <summary>
    /// This is the same decoded value as RevitButtonName, so the tool folder carries the button's
    /// name.
    /// </summary>
    public override string FolderName => StringDecoder.Decode(1483194939);

    public override PushButtonData CreateButton(string version = "", string assemblyFileName = "Environment.dll")
    {
        // Both parameters, defaults included, pass through unchanged to the path lookup.
        var path = new ResourcePathFinder().ResolvePath(this, version, assemblyFileName);
        return new PushButtonBuilder().BuildPushButton(this, path);
    }
}
