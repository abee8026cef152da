/*
 * Holds a set of PointGraphicControl items and applies bulk actions to them: deleting all,
 * normalizing all, setting visibility, or deleting the items that report hovered. Each added item
 * gets SetHovered with the current _hidden flag, so SaveOptions later deletes items added while
 * that flag was true, unless their hovered state changes in between. The constructor leaves the
 * set null, so Remove, SaveOptions and SetHiddenForAll need Reset or ClearAll first.
 */
using System.Collections.Generic;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class EntityGroup : IOptionsHolder
{
    private HashSet<PointGraphicControl> _items;
    private bool _hidden;

    public EntityGroup()
    {
    }

    public void Reset()
    {
        _items = new HashSet<PointGraphicControl>();
        _hidden = false;
    }

    public void Add2(PointGraphicControl item)
    {
        _items?.Add(item);
        item.SetHovered(_hidden);
    }

    public void Remove(PointGraphicControl item)
    {
        _items.Remove(item);
    }

    public void ClearAll()
    {
        // Deletes from a copy, so any change to _items during Delete leaves the loop intact.
        var items = _items?.ToList() ?? new List<PointGraphicControl>();
        foreach (var item in items)
        {
            item.Delete();
        }
        _items = new HashSet<PointGraphicControl>();
    }

    public void ResetOptions()
    {
        foreach (var item in _items ?? new HashSet<PointGraphicControl>())
        {
            item.Normalize();
        }
    }

    public IList<PointGraphicControl> GetItems()
    {
        return _items?.ToList() ?? new List<PointGraphicControl>();
    }

    public void SetHidden(bool value)
    {
        _hidden = value;
    }

    public void SaveOptions()
    {
        foreach (var item in _items.Where(x => x.IsHovered()).ToList())
        {
            item.Delete();
        }
    }

    public void SetHiddenForAll(bool value)
    {
        foreach (var item in _items)
        {
            item.SetVisible(value);
        }
    }
}
