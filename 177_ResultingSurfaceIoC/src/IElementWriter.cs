namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names
/// <summary>
/// Writes a joint for the selection through the given session.
/// </summary>
internal interface IElementWriter
{
    void Write(CornerJoint joint, SurfaceSelection selection, IElementSession session);
}
