/*
 * Holds one cross-section anchor's identifier, position and index in plain get/set pairs with no
 * validation; the index stays -1 until a caller sets it.
 */
using System;
using Autodesk.Revit.DB;

internal sealed class CrossSectionAnchor
{
    private Guid uniqueId;

    private XYZ position;

    private int index = -1;

    public Guid GetUniqueId()
    {
        return this.uniqueId;
    }

    public void SetUniqueId(Guid value)
    {
        this.uniqueId = value;
    }

    public int GetIndex()
    {
        return this.index;
    }

    public void SetIndex(int value)
    {
        this.index = value;
    }

    public XYZ GetPosition()
    {
        return this.position;
    }

    public void SetPosition(XYZ value)
    {
        this.position = value;
    }
}
