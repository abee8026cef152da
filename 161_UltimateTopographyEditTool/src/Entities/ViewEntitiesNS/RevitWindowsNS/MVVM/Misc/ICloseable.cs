/*
 * Contract for anything that can be closed through a single Close call.
 */
namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc
{
    internal interface ICloseable
    {
        void Close();
    }
}
