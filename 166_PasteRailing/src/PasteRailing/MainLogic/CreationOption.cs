namespace PasteRailing.MainLogic
{
    /// <summary>
    /// How a railing's options came about; the type-change updater rebuilds only automatically created railings.
    /// </summary>
    public enum CreationOption
    {
        Automatic
    }
}
