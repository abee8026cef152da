using UltimateTopographyEditTool.Common.EnumsNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class OptionLabel
{
    private readonly AddLinesTesCurveOption _option;
    private readonly string _text;
    /// <summary>
    /// Cached once at construction because the option and text never change afterwards.
    /// </summary>
    private readonly bool _hasText;

    public OptionLabel(AddLinesTesCurveOption option)
    {
        _option = option;
        _text = CreateText();
        _hasText = !string.IsNullOrWhiteSpace(Text);
    }

    public AddLinesTesCurveOption Option
    {
        get { return _option; }
    }

    public string Text
    {
        get { return _text; }
    }

    public bool HasText()
    {
        return _hasText;
    }
}
