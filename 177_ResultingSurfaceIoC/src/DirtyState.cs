namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names
/// <summary>
/// Release clears the flag; MarkDirty may be called any number of times.
/// </summary>
internal sealed class DirtyState : IReleasable
{
    private bool _isDirty;

    public bool IsDirty => _isDirty;

    public void MarkDirty()
    {
        _isDirty = true;
    }

    public void Release()
    {
        _isDirty = false;
    }
}
