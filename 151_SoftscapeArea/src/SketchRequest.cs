/*
 * Describes one sketch request: an origin point, a list of element ids and a mode key. Each
 * request gets a new Guid at construction. The id is readonly, while the other values can be
 * replaced later.
 */
namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

internal sealed class SketchRequest
{
    private readonly Guid _requestId;
    private XYZ _origin;
    private ItemKey _mode;
    /// <summary>
    /// The constructor replaces this empty list with the value passed in, so passing null leaves
    /// the field null.
    /// </summary>
    private IList<ElementId> _elementIds = new List<ElementId>();

    public SketchRequest(XYZ origin, IList<ElementId> elementIds, ItemKey mode)
    {
        // Every instance gets its own id, so two requests with the same data still differ.
        _requestId = Guid.NewGuid();
        SetOrigin(origin);
        SetElementIds(elementIds);
        SetMode(mode);
    }

    public Guid GetRequestId()
    {
        return _requestId;
    }

    public XYZ GetOrigin()
    {
        return _origin;
    }

    public void SetOrigin(XYZ value)
    {
        _origin = value;
    }

    public IList<ElementId> GetElementIds()
    {
        return _elementIds;
    }

    public void SetElementIds(IList<ElementId> value)
    {
        _elementIds = value;
    }

    public ItemKey GetMode()
    {
        return _mode;
    }

    public void SetMode(ItemKey value)
    {
        _mode = value;
    }
}
