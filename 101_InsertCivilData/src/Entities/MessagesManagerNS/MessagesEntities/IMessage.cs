/*
 * A message that is prepared with Init and shown with Post.
 */
namespace InsertCivilData.Entities.MessagesManagerNS.MessagesEntities
{
    public interface IMessage
    {
        void Post();
        void Init();
    }
}
