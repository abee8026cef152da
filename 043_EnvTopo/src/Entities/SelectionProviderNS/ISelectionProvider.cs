/*
 * Declares Start, which takes the Revit UIApplication and an Element.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace EnvTopo.Entities.SelectionProviderNS
{
    public interface ISelectionProvider
    {
        void Start(UIApplication uiApplication, Element element);
    }
}
