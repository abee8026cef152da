/*
 * Copy takes the target element first and the source element second.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ParametersCopierNS
{
    internal interface IParametersCopier
    {
        void Copy(Element toElement, Element fromElement);
    }
}
