/*
 * Shows a task dialog warning about a gapped road. The text is looked up by key in the
 * multi-language manager resolved from the IoC container.
 */
using Autodesk.Revit.UI;
using InsertCivilData.Common;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.IoC;

namespace InsertCivilData.Entities.MessagesManagerNS.GapedRoadMessageNS
{
    internal class GapedRoadMessage : IGapedRoadMessage
    {
        public GapedRoadMessage()
        {
        }

        public void Post()
        {
            string headerMessg = IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.MsgGapedRoadMessage);
            TaskDialog.Show(LangItem.Transh.ToString(), headerMessg);
        }
    }
}
