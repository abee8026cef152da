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

internal interface RibbonButtonBase
{
    PushButtonData CreateButton(string name, string text);

    string ClassName();

    string ButtonText();

    string ToolTipText();

    string LongDescriptionText();

    BitmapImage PreviewImage();

    string FolderName();
}

/// <summary>
/// Maps a ribbon button and a file name onto a concrete path under basePath.
/// </summary>
internal interface PathResolverBase
{
    string ResolvePath(RibbonButtonBase button, string basePath, string fileName);
}
