/*
 * Tells the user, through a Revit TaskDialog titled "Toposolid", that new points will be added
 * first. It reports whether the dialog ended with TaskDialogResult.Close.
 */
using System;

using Autodesk.Revit.UI;

using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.ToposolidNewPointsWillBeAddedMessageNS
{

    internal class ToposolidNewPointsWillBeAddedMessage
        : IToposolidNewPointsWillBeAddedMessage
    {

        public bool Post()
        {
            const string ID = "2620";

            var multiLangManager = IoCContainer.ResolveMain<IMultiLangManager>();

            string message = multiLangManager.GetValue(MultiLangKey.Message221NewPointsInTopoSolidWillBeAddedFirst);

            var result = new TaskDialog("Toposolid")
            {
                MainInstruction = message,
                Id = ID
            }.Show();

            // True only when Show returns Close; any other result gives false.
            return result.Equals(TaskDialogResult.Close);
        }


    }
}
