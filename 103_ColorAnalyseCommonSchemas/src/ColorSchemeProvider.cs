/*
 * Builds the list of colour schemes used by the colour analysis and stretches a scheme's colours
 * over any number of classes. LoadSchemes fills the shared list with the custom scheme first and
 * then the built-in schemes sorted by UniqueId. Every lookup method searches that list, so
 * LoadSchemes must run before them, and ClearSchemes sets the list back to null. ApplyPalette
 * spaces the palette's colours evenly over 0..1, finds the segment that holds each class position,
 * and blends that segment's two end colours channel by channel.
 */
using System.Collections.Generic;
using static ColorAnalyseCommonSchemas.Entities.MultilangManagerNS.MultiLangKey;
using System.Linq;

internal sealed class ColorSchemeProvider : IColorPalette
{
    /// <summary>
    /// Null until LoadSchemes runs and again after ClearSchemes; while it is null, the
    /// FirstOrDefault lookups throw ArgumentNullException.
    /// </summary>
    private List<ColorScheme> _colorSchemes;
    private readonly IMultilangProvider _multilangProvider;
    public ColorSchemeProvider(IMultilangProvider multilangProvider)
    {
        _multilangProvider = multilangProvider;
    }
    public void LoadSchemes()
    {
        var colorList = new List<ColorScheme> { ColorScheme.CreateCustom() };
        // The custom scheme stays at index 0 because Concat keeps order and only the built-in part
        // is sorted.
        _colorSchemes = colorList.Concat(ПолучитьСхемы()).ToList();
    }
    public ColorScheme GetContrastScheme()
    {
        // Returns the first Three-kind scheme in list order, so among several such built-ins the
        // one with the lowest UniqueId is chosen; null if there is none.
        return _colorSchemes.FirstOrDefault(a => a.ColorSchemeType == ColorSchemeKind.Three);
    }
    public ColorScheme GetDefaultScheme()
    {
        return _colorSchemes.FirstOrDefault(a => a.ColorSchemeType == ColorSchemeKind.Default);
    }
    public IList<ColorScheme> GetAllSchemes()
    {
        // Returns the stored list itself, not a copy, so a change a caller makes shows up in every
        // later lookup; returns null before LoadSchemes runs.
        return _colorSchemes;
    }
    public IList<Autodesk.Revit.DB.Color> ApplyPalette(IList<Autodesk.Revit.DB.Color> linearPalett, int count)
    {
        // Zero or negative counts give an empty list, and a single class just gets the first
        // palette colour.
        if (count < 1) return new List<Autodesk.Revit.DB.Color>();
        if (count == 1) return new List<Autodesk.Revit.DB.Color> { linearPalett.FirstOrDefault() };
        // With N palette colours, node i sits at i/(N-1); the last node is then added at exactly
        // 1.0 rather than computed.
        var picketss = 1.0 / (linearPalett.Count - 1);
        var nodesList = Enumerable.Range(0, linearPalett.Count - 1).Select(i => (i, picketss * i)).ToList();
        nodesList.Add((nodesList.Count, 1.0));
        var resultColor = new List<Autodesk.Revit.DB.Color> { linearPalett.FirstOrDefault() };
        // The first and last classes take the end colours directly, so only the count-2 inner
        // positions are interpolated.
        var step = 1d / (count - 1);
        // Example: 5 colours and count 3 give nodes 0, 0.25, 0.5, 0.75 and 1.0, and a step of 0.5.
        // The only inner class has p 0.5, falls in segment 1 (0.25..0.5) with mul 1, so the result
        // is colours 0, 2 and 4.
        for (var i = 1; i < count - 1; i++)
        {
            var p = step * i;
            // Returns the left node of the segment that contains p; index+1 is the right node.
            var index = ПолучитьИндексНомераКлассаВПалитре(p, nodesList);
            var nodeLeftColor = linearPalett[index];
            var NodeLeftPicket = nodesList[index].Item2;
            var nodeRightColor = linearPalett[index + 1];
            var nodeRightPicket = nodesList[index + 1].Item2;
            var color = ИнтерполироватьЦвет(nodeLeftColor, nodeRightColor, NodeLeftPicket, nodeRightPicket, p);
            resultColor.Add(color);
        }
        resultColor.Add(linearPalett.LastOrDefault());
        return resultColor;
    }
    private Autodesk.Revit.DB.Color ИнтерполироватьЦвет(Autodesk.Revit.DB.Color colorLeft, Autodesk.Revit.DB.Color colorRight, double rangeLeft, double rangeRight,
        double pickrParam)
    {
        // Share of the way from the left node to the right one: 0 gives colorLeft, 1 gives
        // colorRight, and values in between blend each channel linearly.
        var mul = (pickrParam - rangeLeft) / (rangeRight - rangeLeft);
        var red = ПривестиЗначениеЦветаВРамки(colorLeft.Red + (colorRight.Red - colorLeft.Red) * mul);
        var green = ПривестиЗначениеЦветаВРамки(colorLeft.Green + (colorRight.Green - colorLeft.Green) * mul);
        var blue = ПривестиЗначениеЦветаВРамки(colorLeft.Blue + (colorRight.Blue - colorLeft.Blue) * mul);
        return new Autodesk.Revit.DB.Color(red, green, blue);
    }
    /// <summary>
    /// Clamps to 0..255, and the cast then drops the fraction, so 127.9 becomes 127.
    /// </summary>
    private byte ПривестиЗначениеЦветаВРамки(double value)
    {
        if (value < 0) return 0;
        if (value > 255) return 255;
        return (byte)value;
    }
    private int ПолучитьИндексНомераКлассаВПалитре(double p, List<(int, double)> nodesList)
    {
        for (var i = 0; i < nodesList.Count - 1; i++)
        {
            var left = nodesList[i].Item2;
            var right = nodesList[i + 1].Item2;
            // The 1E-10 margin lets a p that lands on a node with floating-point error still
            // match; when p is exactly on a boundary, the lower segment is found first.
            if (p > left - 1E-10 && p < right + 1E-10)
                return nodesList[i].Item1;
        }
        // -1 means p lay outside every segment; ApplyPalette only passes values of p strictly
        // between 0 and 1.
        return -1;
    }
    private IList<ColorScheme> ПолучитьСхемы()
    {
        var colors = new List<ColorScheme>
        {
            СоздатьРадужнуюСравнительнуюСхему(),
            СоздатьБлагородныйСиний(),
            СоздатьГолубоватыйИЗеленоватыйСпектрумЦветов(),
            Создать2ГолубыхОттенка(),
            СоздатьДефолтнуюСхему(),
            СоздатьДвухРозовыеОттенки(),
            Создать2РозовыхОттенка()
        };
        // Sorting by UniqueId sets the order of the built-in schemes, whatever order they are
        // created in above.
        var sorted = colors.OrderBy(a => a.UniqueId).ToList();
        return sorted;
    }
    private ColorScheme СоздатьДефолтнуюСхему()
    {
        var list = new List<Autodesk.Revit.DB.Color>
        {
            new Autodesk.Revit.DB.Color(255, 248, 220),
            new Autodesk.Revit.DB.Color(139, 69, 19)
        };
        // The display name is looked up through the multilanguage provider; the fixed third
        // argument and the kind stay the same in every language.
        var ст = _multilangProvider.GetText(ClrLand);
        // This is the only built-in scheme created with the Default kind, which is what
        // GetDefaultScheme searches for.
        return new ColorScheme(ст, list, "land", ColorSchemeKind.Default);
    }
    private ColorScheme СоздатьРадужнуюСравнительнуюСхему()
    {
        var list = new List<Autodesk.Revit.DB.Color>
        {
            ПреобразоватьHEXВЦвет("#ff4136"),
            ПреобразоватьHEXВЦвет("#ffff33"),
            ПреобразоватьHEXВЦвет("#33cc33"),
            ПреобразоватьHEXВЦвет("#0080ff"),
            ПреобразоватьHEXВЦвет("#ee00ee")
        };
        var ст = _multilangProvider.GetText(ClrRainbow);
        return new ColorScheme(ст, list, "rainbow", ColorSchemeKind.Three);
    }
    private ColorScheme СоздатьБлагородныйСиний()
    {
        var list = new List<Autodesk.Revit.DB.Color>
        {
            ПреобразоватьHEXВЦвет("#43aae8"),
            ПреобразоватьHEXВЦвет("#0050ef"),
            ПреобразоватьHEXВЦвет("#6a00ff"),
            ПреобразоватьHEXВЦвет("#00215D"),
            ПреобразоватьHEXВЦвет("#A020F0")
        };
        var ст = _multilangProvider.GetText(ClrBlues);
        return new ColorScheme(ст, list, "blues", ColorSchemeKind.Three);
    }
    private ColorScheme СоздатьГолубоватыйИЗеленоватыйСпектрумЦветов()
    {
        var list = new List<Autodesk.Revit.DB.Color>
        {
            ПреобразоватьHEXВЦвет("#45e1cf"),
            ПреобразоватьHEXВЦвет("#008a00"),
            ПреобразоватьHEXВЦвет("#60a917"),
            ПреобразоватьHEXВЦвет("#00ff00"),
            ПреобразоватьHEXВЦвет("#DEAD05")
        };
        var ст = _multilangProvider.GetText(ClrGreens);
        return new ColorScheme(ст, list, "greens", ColorSchemeKind.Three);
    }
    private ColorScheme Создать2ГолубыхОттенка()
    {
        var list = new List<Autodesk.Revit.DB.Color>
        {
            ПреобразоватьHEXВЦвет("#1f7add"),
            ПреобразоватьHEXВЦвет("#19bdea"),
            ПреобразоватьHEXВЦвет("#00fafa"),
            ПреобразоватьHEXВЦвет("#2FCFDF"),
            ПреобразоватьHEXВЦвет("#B0E0E6")
        };
        var ст = _multilangProvider.GetText(ClrHydro);
        return new ColorScheme(ст, list, "hydro", ColorSchemeKind.Three);
    }
    private ColorScheme СоздатьДвухРозовыеОттенки()
    {
        var list = new List<Autodesk.Revit.DB.Color>
        {
            ПреобразоватьHEXВЦвет("#f083ee"),
            ПреобразоватьHEXВЦвет("#ef98ff"),
            ПреобразоватьHEXВЦвет("#f473f6"),
            ПреобразоватьHEXВЦвет("#dd2fe1"),
            ПреобразоватьHEXВЦвет("#b82eb8")
        };
        var ст = _multilangProvider.GetText(ClrPastels);
        // Unlike the other five-colour schemes, this one is given kind Two.
        return new ColorScheme(ст, list, "pastels", ColorSchemeKind.Two);
    }
    private ColorScheme Создать2РозовыхОттенка()
    {
        var list = new List<Autodesk.Revit.DB.Color>
        {
            ПреобразоватьHEXВЦвет("#cc0000"),
            ПреобразоватьHEXВЦвет("#ff0000"),
            ПреобразоватьHEXВЦвет("#ff6363"),
            ПреобразоватьHEXВЦвет("#ffcccc"),
            ПреобразоватьHEXВЦвет("#FFB6C1")
        };
        var ст = _multilangProvider.GetText(ClrReds);
        return new ColorScheme(ст, list, "reds", ColorSchemeKind.Three);
    }
    private Autodesk.Revit.DB.Color ПреобразоватьHEXВЦвет(string hex)
    {
        // WPF's ColorConverter parses the text and throws on text it cannot parse; the alpha
        // channel is dropped when the channels are copied into a Revit colour.
        var col = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(hex);
        return new Autodesk.Revit.DB.Color(col.R, col.G, col.B);
    }
    public void ClearSchemes()
    {
        // After this, the FirstOrDefault lookups throw and GetAllSchemes returns null until
        // LoadSchemes runs again.
        _colorSchemes = null;
    }
    /// <summary>
    /// Returns the user's own (custom) scheme.
    /// </summary>
    public ColorScheme GetPalette()
    {
        return _colorSchemes.FirstOrDefault(a => a.IsCustom);
    }
    /// <summary>
    /// The scheme of that unique id, or null.
    /// </summary>
    public ColorScheme GetPalette(string name)
    {
        // The string comparison is exact and case-sensitive.
        return _colorSchemes.FirstOrDefault(a => a.UniqueId == name);
    }
}
