/*
 * Declares Get, which returns a Revit Element for a UIDocument.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace EnvTopo.Entities.SelectorNS
{
    public interface ISelector
    {
        Element Get(UIDocument uiDoc);
    }
}
