using System;
using ResultingSurfaceIoC.Entities.LineNS;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Disposable session that adds and removes line entries. Flush pushes pending changes.
/// </summary>
internal interface IElementSession : IDisposable
{
    LineEntry AddLine(IRevitLine line);

    void Remove(LineEntry entry);

    void Flush();
}
