/*
 * Posts a message saying a file holds no valid data.
 */
namespace InsertCivilData.Entities.MessagesManagerNS.FileDoesntContainValidDataNS
{
    internal interface IFileDoesntContainValidData
    {
        void Post();
    }
}
