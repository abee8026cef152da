/// <summary>
/// A node that starts linked to itself in both directions, forming a one-element ring.
/// </summary>
internal sealed class ListNode<T>
{
    public T Value;
    public ListNode<T> Previous, Next;

    public ListNode(T value)
    {
        Value = value;
        Previous = Next = this;
    }
}
