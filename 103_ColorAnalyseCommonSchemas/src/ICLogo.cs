using System.Windows.Media;

/// <summary>
/// The logo that the analysis window shows as its icon.
/// </summary>
internal interface ICLogo
{
    ImageSource Source { get; }
}
