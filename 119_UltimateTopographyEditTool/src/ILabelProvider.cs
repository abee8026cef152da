namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Supplies display text for keys and temporary graphic images.
/// </summary>
internal interface ILabelProvider
{
    string GetLabel(string key);
    string GetLabel();
    string GetImageLabel(UltimateTopographyEditTool.Common.EnumsNS.TemporaryGraphicImageType imageType);
}
