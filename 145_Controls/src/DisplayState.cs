namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// default(DisplayState) is Default. The two prehighlighted values keep apart whether the item is
/// also selected.
/// </summary>
internal enum DisplayState
{
    Default = 0,
    Selected = 1,
    PrehighlightedSelected = 2,
    PrehighlightedUnselected = 3,
    HalfTone = 4,
}
