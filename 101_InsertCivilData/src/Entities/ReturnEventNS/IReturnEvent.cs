/*
 * Two small contracts: IMidEvent offers Init and Raise, and IReturnEvent offers Init and returns a
 * Revit ExternalEvent.
 */
using Autodesk.Revit.UI;

namespace InsertCivilData.Entities.ReturnEventNS
{
    internal interface IMidEvent
    {
        void Init();
        void Raise();
    }

    internal interface IReturnEvent
    {
        void Init();
        ExternalEvent GetInstance();
    }


}
