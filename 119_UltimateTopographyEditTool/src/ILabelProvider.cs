/// <summary>
/// Supplies display text for keys and temporary graphic images.
/// </summary>
internal interface ILabelProvider
{
    string GetLabel(string key);
    string GetLabel();
    string GetImageLabel(UltimateTopographyEditTool.Common.EnumsNS.TemporaryGraphicImageType imageType);
}
