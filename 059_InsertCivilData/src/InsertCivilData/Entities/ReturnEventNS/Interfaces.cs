/*
 * Declares two event wrappers, each with an Init: one is raised directly, and the other exposes
 * its Revit ExternalEvent instance.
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
