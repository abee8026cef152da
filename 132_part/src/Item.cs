/// <summary>
/// An entry of FilterOptions' item list; FilterOptions only holds the entries and reads nothing of them.
/// </summary>
internal sealed class Item
{
}
