/*
 * Action on a connected point trajectory: nothing, change to delete, or delete.
 */
namespace UltimateTopographyEditTool.Common.EnumsNS
{
    internal enum GetConnectedPointsTraectoryAction
    {
        Nothing = 0,
        ChangeToDelete = 1,
        Delete = 2
    }
}
