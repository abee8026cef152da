/*
 * A mutable holder for an identifier, a version and an index. The constructor routes through the
 * setters, so all three values are set when an instance is built.
 */
namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System;

internal sealed class SketchKey
{
    private Guid _identifier;
    private int _version;
    private int _index;

    /// <summary>
    /// Values are stored as given, and a negative version or index is not rejected.
    /// </summary>
    public SketchKey(Guid identifier, int version, int index)
    {
        SetIdentifier(identifier);
        SetVersion(version);
        SetIndex(index);
    }

    public Guid GetIdentifier()
    {
        return _identifier;
    }

    public void SetIdentifier(Guid value)
    {
        _identifier = value;
    }

    public int GetVersion()
    {
        return _version;
    }

    public void SetVersion(int value)
    {
        _version = value;
    }

    public int GetIndex()
    {
        return _index;
    }

    public void SetIndex(int value)
    {
        _index = value;
    }
}
