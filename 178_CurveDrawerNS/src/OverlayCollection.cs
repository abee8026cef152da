/*
 * Holds the hover billboards drawn over a guide and relays each billboard's state change, with its
 * option and point, to the move subscribers. Pointer enter, press and leave are passed to every
 * billboard: SetModel calls OnPointerEnter, RemoveModel calls OnPointerPressed and Update calls
 * OnPointerLeave. Removed billboards are unsubscribed, deactivated and collapsed.
 */
using HelixToolkit.Wpf.SharpDX;
using System;
using System.Collections.Generic;
using System.Linq;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class OverlayCollection
{
    private readonly List<HoverBillboard> _items = new List<HoverBillboard>();
    private Action<DrawOptions, Autodesk.Revit.DB.XYZ> _moved;

    public void AddMoveHandler(Action<DrawOptions, Autodesk.Revit.DB.XYZ> handler)
    {
        _moved += handler;
    }

    public void RemoveMoveHandler(Action<DrawOptions, Autodesk.Revit.DB.XYZ> handler)
    {
        _moved -= handler;
    }

    /// <summary>
    /// There is no duplicate check: adding a billboard twice stores it twice and relays each of its
    /// changes twice.
    /// </summary>
    public void Add(HoverBillboard item)
    {
        _items.Add(item);
        item.AddStateChanged(OnItemMoved);
    }

    private void OnItemMoved(DrawOptions option, Autodesk.Revit.DB.XYZ point)
    {
        _moved?.Invoke(option, point);
    }

    /// <summary>
    /// Each billboard's model cast to Element3D, in insertion order.
    /// </summary>
    public IList<HelixToolkit.Wpf.SharpDX.Element3D> GetModels()
    {
        return _items.Select(value => value.GetModel()).Cast<HelixToolkit.Wpf.SharpDX.Element3D>().ToList();
    }

    public void SetModel(HelixToolkit.Wpf.SharpDX.GeometryModel3D geometryModel3D)
    {
        foreach (var item in _items)
            item.OnPointerEnter(geometryModel3D);
    }

    public void Update()
    {
        foreach (var item in _items)
            item.OnPointerLeave();
    }

    public void RemoveModel(HelixToolkit.Wpf.SharpDX.GeometryModel3D geometryModel3D)
    {
        foreach (var item in _items)
            item.OnPointerPressed(geometryModel3D);
    }

    /// <summary>
    /// Only active billboards are made visible; inactive ones keep their current visibility.
    /// </summary>
    public void ShowActive()
    {
        foreach (var item in _items)
        {
            var b = item.IsActive;
            if (!b) continue;

            item.SetVisibility(System.Windows.Visibility.Visible);
        }
    }

    /// <summary>
    /// Returns the live list, so changes made through it affect the collection directly.
    /// </summary>
    public IList<HoverBillboard> GetItems()
    {
        return _items;
    }

    public void RemoveItems(List<HoverBillboard> items)
    {
        foreach (var item in items)
            RemoveItem(item);
    }

    private void RemoveItem(HoverBillboard item)
    {
        _items.Remove(item);
        item.RemoveStateChanged(OnItemMoved);
        item.IsActive = false;
        item.SetVisibility(System.Windows.Visibility.Collapsed);
    }

    public void SetVisibility(System.Windows.Visibility visibility)
    {
        foreach (var item in _items)
            item.SetVisibility(visibility);
    }

}
