/// <summary>
/// A pair of values (an item with its index, when a list is sorted by the item).
/// </summary>
internal sealed class DualValue<TFirst, TSecond>
{
    private readonly TFirst first;
    private readonly TSecond second;

    public DualValue(TFirst first, TSecond second)
    {
        this.first = first;
        this.second = second;
    }

    public TFirst GetFirst() => first;

    public TSecond GetSecond() => second;
}
