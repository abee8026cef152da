/*
 * Declares a two-call contract in which Init receives the UIApplication and Launch takes no
 * arguments.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.MainPropertiesNS.EditTypePostMasterNS
{
    public interface IEditTypePostMaster
    {
        void Init(UIApplication uiApp);

        void Launch();
    }
}
