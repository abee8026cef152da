/*
 * Deletes the cross sections that are not selected in a roadway link element, working through the
 * running Revit application.
 */
using Autodesk.Revit.UI;
using InsertCivilData.Entities.MainViewItemNS;

namespace InsertCivilData.Entities.CrossSectionDeleterNS
{
    internal interface ICrossSectionDeleter
    {
        void DeleteNotSelectedCrossSections(UIApplication uiApp, RoadwayLinkElement roadwayLinkElement);
    }
}
