/*
 * Holds one Revit Color per ColorKey in memory and persists the Slab and Topo entries through an
 * ISettingsStore. A colour is stored as the decimal text of one packed integer, with red in the
 * low byte, then green, then blue. The private readers turn a stored string back into a Color.
 */
using Autodesk.Revit.DB;

sealed class ColorStore : IColorResolver
{
    private readonly ISettingsStore winRegistryManager;
    private System.Collections.Generic.Dictionary<ColorKey, Color> Colors = new System.Collections.Generic.Dictionary<ColorKey, Color>();
    public ColorStore(ISettingsStore winRegistryManager)
    {
        this.winRegistryManager = winRegistryManager;
    }

    /// <summary>
    /// Subtracts each channel from 255, so (10, 200, 255) becomes (245, 55, 0).
    /// </summary>
    private Color GetInvertColor(Color color)
    {
        return new Color((byte)(255 - color.Red), (byte)(255 - color.Green), (byte)(255 - color.Blue));
    }

    /// <summary>
    /// Reads the named setting and decodes it. A missing or blank setting gives null, and text that
    /// does not parse becomes 0 and so black.
    /// </summary>
    private Color GetInvertColor(string colorName)
    {
        string buffer = winRegistryManager.LoadSetting(colorName);
        if(string.IsNullOrWhiteSpace(buffer)) return null;
        int invertInt = ConvertStringToInt(buffer);
        return GetInvertColor(invertInt);
    }

    /// <summary>
    /// Parses with the invariant culture and integer style, so surrounding whitespace and a leading
    /// sign are accepted. Null and unparseable text both give 0.
    /// </summary>
    private int ConvertStringToInt(string input)
    {
        if (input == null) return 0;
        if (!int.TryParse(input, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out int result))
            return 0;
        return result;
    }

    /// <summary>
    /// Reverses ConvertColorToInt. For example, 1971210 gives red 1971210 % 256 = 10, green 7700 %
    /// 256 = 20 and blue 30 % 256 = 30.
    /// </summary>
    private Color GetInvertColor(int input)
    {
        int R = input % 256;
        int G = (input / 256) % 256;
        int B = (input / (256 * 256)) % 256;
        return new Color((byte)R, (byte)G, (byte)B);
    }

    public Color GetColor(ColorKey selectionType)
    {
        if (!Colors.ContainsKey(selectionType))
            return null;
        return Colors[selectionType];
    }

    public void SetColor(Color color, ColorKey selectionType)
    {
        if (Colors.ContainsKey(selectionType))
            Colors[selectionType] = color;
        else
            Colors.Add(selectionType, color);
    }

    /// <summary>
    /// SetColor must already have stored both the Slab and Topo keys, because the dictionary
    /// indexer throws KeyNotFoundException for a missing key.
    /// </summary>
    public void SaveColors()
    {
        SetNewColorToRegistry(Colors[ColorKey.Slab], ColorKey.Slab.ToString());
        SetNewColorToRegistry(Colors[ColorKey.Topo], ColorKey.Topo.ToString());
    }

    private void SetNewColorToRegistry(Color color, string colorName)
    {
        int invertInt = ConvertColorToInt(color);
        winRegistryManager.SaveSetting(colorName, invertInt.ToString());
    }

    /// <summary>
    /// Packs the channels into one integer, so (10, 20, 30) gives 10 + 5120 + 1966080 = 1971210.
    /// </summary>
    private int ConvertColorToInt(Color color)
    {
        return color.Red + color.Green * 256 + color.Blue * 256 * 256;
    }


}
