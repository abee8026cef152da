/// <summary>
/// Reaches the window's view model from the selection loop: the offset typed in it, and the count of hosts it shows.
/// </summary>
internal interface IElementCountAccessor
{
    /// <summary>
    /// The offset from the surface typed in the window (0 when it is not valid or no window is open).
    /// </summary>
    double GetElementCount();

    /// <summary>
    /// The view model of the window just opened.
    /// </summary>
    void SetElementCountModel(OffsetViewModel vm);

    /// <summary>
    /// Shows the number of picked hosts in the window.
    /// </summary>
    void SetElementsCountString(string value);
}
