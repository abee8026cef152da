namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// A face among the surface's triangles whose corners are kept as they are: the cleaner snaps the corners of
/// every other triangle and passes this kind by. The cleaner only tests for the kind; no part creates one.
/// </summary>
internal abstract class EnvFace
{
}
