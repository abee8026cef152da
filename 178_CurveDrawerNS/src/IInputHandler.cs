using System.Windows.Forms;
using System.Drawing;
using System;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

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
