/*
 * Declares an integer counter with a separate Init and a Get.
 */
using Autodesk.Revit.DB;

namespace InsertCivilData.Entities.IdCounterNS
{
    internal interface IIdCounter
    {
        void Init();
        int Get();
    }
}
