using ResultingSurfaceIoC.Entities.SaveDialogNS;

/// <summary>
/// Has no members; it exists to fulfil the ISaveDialog contract.
/// </summary>
internal sealed class DefaultSaveDialog : ISaveDialog
{
    #region CONSTRUCTOR

    public DefaultSaveDialog()
    {
    }

    #endregion CONSTRUCTOR
}
