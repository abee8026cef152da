using CurveDrawerNS.Utils;
using Autodesk.Revit.UI;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Controls the life cycle of a sketching session.
/// </summary>
internal interface IWorkflow
{
    /// <summary>
    /// Start with an application starts a new session; Pause and Resume keep its state.
    /// </summary>
    void Start(UIApplication uiApplication);
    void Start();
    void Pause();
    void Resume();
    /// <summary>
    /// Finish ends the session.
    /// </summary>
    void Finish();
}
