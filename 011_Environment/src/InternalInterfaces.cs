using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;

/// <summary>
/// A stored setting that may be unset; Reset is expected to clear it so HasValue turns false.
/// </summary>
internal interface ISettingState
{
    bool HasValue();

    object GetValue();

    void Reset();
}

internal interface IRefreshable
{
    void Refresh();
}

/// <summary>
/// One ribbon button of the loader: what PushButtonBuilder turns into PushButtonData and what the
/// path resolvers read to find the command's assembly.
/// </summary>
internal abstract class RibbonButtonBase
{
    public abstract string AssemblyName { get; }

    public abstract string ClassName { get; }

    public abstract ContextualHelp ContextualHelp { get; }

    public abstract PushButtonData CreateButton(string subFolder = "", string assemblyName = "Environment.dll");

    public abstract string FolderName { get; }

    public abstract string GuideID { get; }

    public abstract BitmapImage LargeImage { get; }

    public abstract string LongDescriptionText { get; }

    public abstract BitmapImage PreviewImage { get; }

    public abstract string RevitButtonName { get; }

    public abstract string RevitButtonToolTip { get; }

    public abstract BitmapImage SmallImage { get; }

    public abstract string ToolTipText { get; }
}

/// <summary>
/// Maps a ribbon button and a file name onto a concrete path under basePath.
/// </summary>
internal interface PathResolverBase
{
    string ResolvePath(RibbonButtonBase button, string basePath, string fileName);
}
