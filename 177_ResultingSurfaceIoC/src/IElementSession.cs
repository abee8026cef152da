using System;
using ResultingSurfaceIoC.Entities.LineNS;

/// <summary>
/// Disposable session that adds and removes line entries. Flush pushes pending changes.
/// </summary>
internal interface IElementSession : IDisposable
{
    LineEntry AddLine(IRevitLine line);

    void Remove(LineEntry entry);

    void Flush();
}
