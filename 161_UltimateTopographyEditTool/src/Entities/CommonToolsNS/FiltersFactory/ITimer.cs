/*
 * Has three parameterless calls: Init, Start and Stop.
 */
namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory
{
    internal interface ITimer
    {
        void Init ();
        void Start ();
        void Stop ();
    }
}
