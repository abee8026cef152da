/// <summary>
/// The numeric values match the order of cbxCategory items, which the dialog casts back from
/// SelectedIndex.
/// </summary>
internal enum CategoryKind
{
    Floor = 0,
    Roof = 1,
    Ceiling = 2,
}
