/// <summary>
/// The answer of a choice dialog: nothing chosen yet, OK, or cancel.
/// </summary>
internal enum ChosenOptions
{
    None,
    Ok,
    Cancel
}
