using System;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Finish marks completion of the operation. Dispose ends the scope.
/// </summary>
internal interface IScopedOperation : IDisposable
{
    void Finish();
}
