using Autodesk.Revit.UI;

namespace CurbRampCreator; // the curb ramp tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Sets up the work plane of each view the pick runs in and puts the views back afterwards.
/// </summary>
internal interface IGraphicsService
{
    void Initialize(UIApplication application);
    void ApplyActiveView();
    void ResetAll();
    void Subscribe(UIApplication application);
    void Unsubscribe(UIApplication application);
}
