/*
 * Declares a pair of calls that mark an Element and later query whether it is marked.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.FacesAdderNS.AddFaceMarkStorageNS
{
    interface IAddFaceMarkStorage
    {
        void Mark(Element element);
        bool IsMarked(Element elem);
    }
}
