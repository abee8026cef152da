/*
 * Init takes no arguments; SetViews sets the views for a given MainMode value.
 */
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewSetterNS
{
    internal interface IViewSetter
    {
        void SetViews(MainMode mainMode);
        void Init();
    }
}
