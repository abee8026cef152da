internal interface ITitleSetter
{
    /// <summary>
    /// Sets the displayed window title.
    /// </summary>
    void SetTitle(string title);
}
