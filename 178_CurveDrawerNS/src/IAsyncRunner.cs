using System.Drawing;
using System.Windows.Forms;
using System.Timers;
using System;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Runs work asynchronously, with an optional completion callback.
/// </summary>
internal interface IAsyncRunner
{
    void Run();
    void RunWithCallback();
    void Run(Action action);
    void RunWithCallback(Action callback);
    /// <summary>
    /// Stop ends the current run; its callbacks may not be called.
    /// </summary>
    void Stop();
    void Run(bool value);
}
