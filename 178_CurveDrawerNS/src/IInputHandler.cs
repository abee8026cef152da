using System;

/// <summary>
/// Handles mouse and keyboard input for tools.
/// </summary>
internal interface IInputHandler
{
    void HandleInput();
    /// <summary>
    /// The callback runs after the input has been handled.
    /// </summary>
    void HandleInput(Action callback);
    void SetCallback(Action callback);
    /// <summary>
    /// The point is in screen pixels.
    /// </summary>
    void HandleInput(System.Drawing.Point point);
    void SetCallback();
}
