/// <summary>
/// What the list of made analyses was closed with: nothing chosen, OK on the selected one, or a new one.
/// </summary>
internal enum DialogState
{
    Nothing,
    Ok,
    Create
}
