/// <summary>
/// Keeps filter settings (a threshold, three flags and a FilterEntry list) behind get/set pairs
/// whose setters store values unchecked.
/// </summary>
internal sealed class FilterState
{
    /// <summary>
    /// Threshold starts at double.MaxValue, above every finite value until set.
    /// </summary>
    double threshold = 1.7976931348623157E+308; bool locked = false; bool dirty = false; bool enabled = true; System.Collections.Generic.List<FilterEntry> items = new System.Collections.Generic.List<FilterEntry>();
    public FilterState()
    {
    }
    public double GetThreshold()
    {
        return threshold;
    }
    public void SetThreshold(double a)
    {
        threshold = a;
    }
    public bool GetLocked()
    {
        return locked;
    }
    public void SetLocked(bool a)
    {
        locked = a;
    }
    public bool GetDirty()
    {
        return dirty;
    }
    public void SetDirty(bool a)
    {
        dirty = a;
    }
    public bool GetEnabled()
    {
        return enabled;
    }
    public void SetEnabled(bool a)
    {
        enabled = a;
    }
    public System.Collections.Generic.List<FilterEntry> GetItems()
    {
        // Returns the stored list itself, so callers' edits change this state.
        return items;
    }

    public void SetItems(System.Collections.Generic.List<FilterEntry> a)
    {
        // Stores the given reference as is, null included.
        items = a;
    }
}
