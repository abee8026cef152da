using System;

/// <summary>
/// Hands the codes of the keys pressed in the host window to the handlers added.
/// </summary>
internal interface IMapReference
{
    void OnKeyDownEventHandler(Action<int> handler);

    void RemoveKeyDownEventHandler(Action<int> handler);
}
