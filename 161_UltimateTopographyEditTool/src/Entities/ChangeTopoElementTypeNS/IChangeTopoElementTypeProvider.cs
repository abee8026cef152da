/*
 * Declares Init with a Revit Document and a parameterless Start.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.ChangeTopoElementTypeNS
{
    internal interface IChangeTopoElementTypeProvider
    {
        void Start();
        void Init(Document doc);
    }
}
