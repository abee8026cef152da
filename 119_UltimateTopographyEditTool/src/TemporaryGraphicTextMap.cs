/*
 * Maps every TemporaryGraphicImageType value to its label from the label provider, building the
 * lookup once in Initialize and answering later queries from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common.EnumsNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TemporaryGraphicTextMap : IImageTypeProvider
{
    private readonly ILabelProvider _localizationManager;
    private Dictionary<TemporaryGraphicImageType, string> _textDictionary;

    public TemporaryGraphicTextMap(ILabelProvider localizationManager)
    {
        _localizationManager = localizationManager;
    }

    public void Initialize()
    {
        _textDictionary = Enum.GetValues(typeof(TemporaryGraphicImageType)).Cast<TemporaryGraphicImageType>()
            .ToDictionary(k => k, GetTextPair);
    }

    public string TemporaryText(TemporaryGraphicImageType name)
    {
        // Returns null before Initialize has run; afterwards every defined enum value has an
        // entry.
        return _textDictionary?[name];
    }
    private string GetTextPair(TemporaryGraphicImageType enumName)
    {
       return _localizationManager.GetImageLabel(enumName);
    }
}
