/*
 * Declares a yes-or-no prompt whose bool result decides whether isogypsums get updated.
 */
namespace AI.RevitFloorIsogypsumGenerator.Services
{
    public interface IFloorIsogypsumsAutomaticalUpdateDialog
    {
        bool PromptIsogypsumsUpdate();
    }
}
