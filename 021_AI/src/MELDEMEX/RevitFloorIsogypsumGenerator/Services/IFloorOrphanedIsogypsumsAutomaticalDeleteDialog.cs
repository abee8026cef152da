/*
 * Declares a yes-or-no prompt whose bool result decides whether orphaned isogypsums are removed.
 */
namespace AI.RevitFloorIsogypsumGenerator.Services
{
    public interface IFloorOrphanedIsogypsumsAutomaticalDeleteDialog
    {
        bool PromptRemoveOrphanedIsogypsums();
    }
}
