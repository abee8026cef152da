/*
 * Contract set up from a UIControlledApplication that gives a nullable version number and two
 * feature checks.
 */
using Autodesk.Revit.UI;

namespace InsertCivilData.Entities.VersionCheckerNS
{
    internal interface IVersionChecker
    {
        void Init(UIControlledApplication uiApplication);
        int? GetVersion();
        bool ToposolidExists();
        bool NewCurveIntersectionMethodExists();
    }
}
