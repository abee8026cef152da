/*
 * Public contract for anything that can be asked to close through Close.
 */
namespace InsertCivilData.Entities.Views.Misc.Components
{
    public interface ICloseable
    {
        void Close();
    }
}
