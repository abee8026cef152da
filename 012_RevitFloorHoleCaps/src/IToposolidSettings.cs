/*
 * Contract initialized from the UIApplication that reports whether the new toposolid API applies.
 */
using Autodesk.Revit.UI;

internal interface IToposolidSettings
{
    void Initialize(UIApplication application);

    bool IsNewTopoSolidApi();
}
