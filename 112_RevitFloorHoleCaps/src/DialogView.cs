namespace RevitFloorHoleCaps
{
    /// <summary>
    /// A window the options view model can close.
    /// </summary>
    internal interface DialogView
    {
        void Close();
    }
}
