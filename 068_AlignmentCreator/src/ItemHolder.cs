/*
 * Keeps the list it is given by reference, without copying it.
 */
using System.Collections.Generic;

internal sealed class ItemHolder
{
    private readonly List<object> _items;

    public ItemHolder(List<object> a)
    {
        this._items = a;
    }
}
