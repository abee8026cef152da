/*
 * Posts predefined messages for a document; LinkFileDeleted is the only value of Messages, and
 * Init receives the controlled application.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace InsertCivilData.Entities.MessagesManagerNS
{
    internal enum Messages
    {
        LinkFileDeleted
    }

    internal interface IMessagesManager
    {
        void Post(Document doc, Messages message);

        void Init(UIControlledApplication uiControlledApplication);
    }
}
