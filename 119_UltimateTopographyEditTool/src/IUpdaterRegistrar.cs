using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on FeatureManager, its implementation.
/// </summary>
internal interface IUpdaterRegistrar
{
    void Register(UIControlledApplication application);
    void Unregister();
    void SetEnabled(global::Controls.UpdaterKind kind, bool isEnabled);
    void SetEnabled(FeatureType featureType, bool isEnabled);
}
