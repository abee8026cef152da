/*
 * Shows a task dialog saying the file holds no valid data. The message text is looked up by key in
 * the multi-language manager resolved from the IoC container.
 */
using Autodesk.Revit.UI;
using InsertCivilData.Common;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.IoC;

namespace InsertCivilData.Entities.MessagesManagerNS.FileDoesntContainValidDataNS
{
    internal class FileDoesntContainValidData : IFileDoesntContainValidData
    {
        public FileDoesntContainValidData()
        {
        }

        public void Post()
        {
            string headerMessg = IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.MsgFileDoesntContainValidData);
            TaskDialog.Show(LangItem.Transh.ToString(), headerMessg);
        }
    }
}
