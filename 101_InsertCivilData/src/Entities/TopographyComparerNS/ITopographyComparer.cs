/*
 * Contract whose Init takes a UIApplication and a TopographySurface and returns a bool, so setup
 * can report failure. Compare then checks other surfaces, and Finish ends the work.
 */
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;

namespace InsertCivilData.Entities.TopographyComparerNS
{
    internal interface ITopographyComparer
    {
        bool Init(UIApplication uiApp, TopographySurface topo);
        bool Compare(TopographySurface topo);
        void Finish();
    }
}
