/// <summary>
/// A dialog that the view model can close.
/// </summary>
internal interface DialogParameter
{
    void Close();
}
