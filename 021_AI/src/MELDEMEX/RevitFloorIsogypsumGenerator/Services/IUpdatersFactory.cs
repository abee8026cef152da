/*
 * Declares a factory that builds the floors updater from a UIControlledApplication.
 */
using Autodesk.Revit.UI;

namespace AI.RevitFloorIsogypsumGenerator.Services
{
    public interface IUpdatersFactory
    {
        IElementUpdater CreateFloorsUpdater(UIControlledApplication application);
    }
}
