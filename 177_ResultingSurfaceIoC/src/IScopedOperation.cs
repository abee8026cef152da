using System;

/// <summary>
/// Finish marks completion of the operation. Dispose ends the scope.
/// </summary>
internal interface IScopedOperation : IDisposable
{
    void Finish();
}
