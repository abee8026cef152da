/*
 * Posts a message about a road that has gaps.
 */
namespace InsertCivilData.Entities.MessagesManagerNS.GapedRoadMessageNS
{
    internal interface IGapedRoadMessage
    {
        void Post();
    }
}
