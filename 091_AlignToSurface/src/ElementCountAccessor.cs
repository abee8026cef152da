/// <summary>
/// Provides access to the element count of the offset view model
/// </summary>
internal sealed class ElementCountAccessor : IElementCountAccessor
{
    private OffsetViewModel _vm;

    public ElementCountAccessor()
    {
    }

    /// <inheritdoc/>
    public void SetElementCountModel(OffsetViewModel vm)
    {
        _vm = vm;
    }

    /// <inheritdoc/>
    public double GetElementCount()
    {
        // Returns 0 until a view model has been set.
        return _vm?.GetEffectiveOffset() ?? 0;
    }

    public void SetElementsCountString(string value)
    {
        // Before a view model is set, the text is dropped.
        if (_vm == null)
        {
            return;
        }

        _vm.ElementsCountString = value;
    }
}
