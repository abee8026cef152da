/*
 * Holds a private ElementEntry list that starts empty rather than null.
 */
using System.Collections.Generic;

internal sealed class ElementListHolder
{
    private List<ElementEntry> _items = new List<ElementEntry>();
}
