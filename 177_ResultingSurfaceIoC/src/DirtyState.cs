namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names
/// <summary>
/// The stop request: MarkDirty sets it (any number of times), Release takes and clears it.
/// </summary>
internal sealed class DirtyState : IReleasable
{
    private bool _isDirty;

    public bool IsDirty => _isDirty;

    public void MarkDirty()
    {
        _isDirty = true;
    }

    public bool Release()
    {
        var wasDirty = _isDirty;
        _isDirty = false;
        return wasDirty;
    }

    public bool IsReleased() => _isDirty;
}
