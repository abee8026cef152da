/*
 * Single Start entry point that takes the Revit UIApplication.
 */
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Services.MatchReferenceSurfaceFacadeNS
{
    internal interface IMatchReferenceSurfaceFacade
    {
        void Start(UIApplication uiApplication);
    }
}
