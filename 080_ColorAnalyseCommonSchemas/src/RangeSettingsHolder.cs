internal sealed partial class RangeSettingsHolder : IAvailabilityCheck
{
    #region Private Members

    private SaveChoiceDialogViewModel _saveChoiceDialogViewModel;

    #endregion

    /// <summary>
    /// Leaves _saveChoiceDialogViewModel null; the constructor does no work.
    /// </summary>
    public RangeSettingsHolder()
    {
    }
}
