using Controls;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class OptionTextPair
{
    /// <summary>
    /// Pairs a split method with its display text.
    /// </summary>
    readonly SplitMethod option;
    readonly string text;
    readonly bool hasText;

    public OptionTextPair(SplitMethod splitMethod)
    {
        option = splitMethod;
        // The text is resolved once at construction, so later changes to the text source do not
        // show here.
        text = ResolveText();
        // Reads Text, which returns the field set on the line above, so the order of these two
        // assignments matters; whitespace-only text counts as no text.
        hasText = !string.IsNullOrWhiteSpace(Text);
    }

    public SplitMethod Option
        => option;

    public string Text
        => text;
}
