/*
 * Extends Revit's IUpdater so each updater also exposes an element filter and a change type.
 */
using Autodesk.Revit.DB;

namespace AI.RevitFloorIsogypsumGenerator.Services
{
    public interface IElementUpdater : IUpdater
    {
        ElementFilter GetFilter();
        ChangeType GetChangeType();
    }
}
