/*
 * Holds filter settings as mutable state: a numeric minimum, filtered, expanded and enabled flags,
 * and a list of Item values, each read and written through a get/set method pair without
 * validation.
 */
using System;
using System.Collections.Generic;


using Autodesk.Revit.UI;

internal sealed class FilterOptions
{
    /// <summary>
    /// Starts at Double.MaxValue and keeps that value until SetMinimum replaces it.
    /// </summary>
    private double minimum = Double.MaxValue;
    private bool filtered = false;
    private bool expanded = false;
    /// <summary>
    /// Enabled defaults to true, while the filtered and expanded flags default to false.
    /// </summary>
    private bool enabled = true;
    private List<Item> items = new List<Item>();

    public FilterOptions()
    {

    }
    public double GetMinimum()
    {
        return minimum;
    }
    public void SetMinimum(double _minimum)
    {
        minimum = _minimum;
    }

    public bool IsFiltered()
    {
        return filtered;
    }
    public void SetFiltered(bool _filtered)
    {
        filtered = _filtered;
    }

    public bool IsExpanded()
    {
        return expanded;
    }
    public void SetExpanded(bool _expanded)
    {
        expanded = _expanded;
    }

    public bool IsEnabled()
    {
        return enabled;
    }
    public void SetEnabled(bool _enabled)
    {
        enabled = _enabled;
    }

    /// <summary>
    /// Returns the stored list itself rather than a copy, so a caller's changes alter this object's
    /// items.
    /// </summary>
    public List<Item> GetItems()
    {
        return items;
    }
    /// <summary>
    /// Keeps the passed reference as given; a null argument is accepted and GetItems then returns
    /// null.
    /// </summary>
    public void SetItems(List<Item> _items)
    {
        items = _items;
    }
}
