/*
 * Pairs a curve option with its display text, looked up once at construction, and flags whether
 * that option has text to show in a combo box.
 */
using System;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddLine.Up;

internal class AddLinesComboBoxItem
{
    #region Properties

    public AddLinesTesCurveOption Option { get; }
    public string Text { get; }

    public bool IsForComboBox { get; }

    #endregion

    public AddLinesComboBoxItem(AddLinesTesCurveOption option)
    {
        Option = option;
        Text = GetText();

        // SmartPoints maps to an empty string, so its item gets false here while the two other
        // listed options get true.
        IsForComboBox = string.IsNullOrWhiteSpace(Text) == false;
    }

    private string GetText()
    {
        switch (Option)
        {
            case AddLinesTesCurveOption.DistanceBetweenPoints:
                return "Задаётся интервал";
            
            case AddLinesTesCurveOption.DivideIntoSegments:
                return "Задается количество интервалов";
            
            case AddLinesTesCurveOption.SmartPoints:
                return string.Empty;
        }

        // An option with no case above, such as an integer cast to the enum, throws here instead
        // of getting text.
        throw new ArgumentOutOfRangeException();
    }
}
